using System.Net;

namespace reconfigurator
{
	/// <summary>
	/// One IP address of the panel, with the name of its interface and its mask.
	/// </summary>
	public class IPAddressInfo
	{
		#region Fields
		protected string name;
		protected IPAddress address;
		protected IPMask mask;
		#endregion
		#region Constructors
		public IPAddressInfo(string _name, IPAddress _address, IPMask _mask)
		{
			name = _name;
			address = _address;
			mask = _mask;
		}
		#endregion
		#region Properties
		public string Name
		{
			get { return name; }
		}

		public IPAddress Address
		{
			get { return address; }
		}

		public IPMask Mask
		{
			get { return mask; }
		}
		#endregion
	}

	/// <summary>
	/// An IP address of the panel and the address that it is to move to; New is Old until another
	/// address is given.
	/// </summary>
	public class IPAddressMap
	{
		#region Fields
		protected IPAddressInfo oldAddress;
		protected IPAddressInfo newAddress;
		#endregion
		#region Constructors
		public IPAddressMap(IPAddressInfo address)
		{
			oldAddress = address;
			newAddress = address;
		}
		#endregion
		#region Properties
		public IPAddressInfo Old
		{
			get { return oldAddress; }
		}

		public IPAddressInfo New
		{
			get { return newAddress; }
			set { newAddress = value; }
		}
		#endregion
	}
}
