using System;
using System.Collections;


namespace reconfigurator
{
	/// <summary>
	/// Class IPAddressAscendingComparer inherited from IComparer implements IP address ascending comparer.
	/// </summary>
	class IPAddressAscendingComparer : IComparer
	{
		public int Compare( object x, object y )
		{
			IPAddressMap	first = (IPAddressMap)x;
			IPAddressMap	second = (IPAddressMap)y;

			return String.Compare( first.Old.Address.ToString(), second.Old.Address.ToString(), true );
		}
	}

	/// <summary>
	/// Class IPAddressDescendingComparer inherited from Icomparer implements IP address descending comparer.
	/// </summary>
	class IPAddressDescendingComparer : IComparer
	{
		public int Compare( object x, object y )
		{
			IPAddressMap first = (IPAddressMap)x;
			IPAddressMap second = (IPAddressMap)y;

			// Negating the ascending result reverses the order; ties still give zero.
			return -String.Compare( first.Old.Address.ToString(), second.Old.Address.ToString(), true );
		}
	}

	/// <summary>
	/// Class NameAscendingComparer inherited from IComparer implements name ascending comparer.
	/// </summary>
	class NameAscendingComparer : IComparer
	{
		public int Compare( object x, object y )
		{
			IPAddressMap first = (IPAddressMap)x;
			IPAddressMap second = (IPAddressMap)y;

			// Names are compared ignoring case; both arguments must be IPAddressMap or the cast
			// throws.
			return String.Compare( first.Old.Name, second.Old.Name, true );
		}
	}

	/// <summary>
	/// Class NameDescendingComparer inherited from IComparer implements name descending comparer.
	/// </summary>
	class NameDescendingComparer : IComparer
	{
		public int Compare( object x, object y )
		{
			IPAddressMap first = (IPAddressMap)x;
			IPAddressMap second = (IPAddressMap)y;

			// Negating the ascending name result gives the descending order.
			return -String.Compare( first.Old.Name, second.Old.Name, true );
		}
	}
}
