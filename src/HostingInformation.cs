/*
 * Read-only base record of a hosting entry's name, system user, filesystem path and hosting type.
 * The protected constructor means only subclasses such as DomainInformation and WebuserInformation
 * create instances.
 */
using System;

using psaobsolete;

namespace reconfigurator
{
	internal class HostingInformation
	{
		#region Fields
		protected string name;
		protected string userName;
		protected string path;
		/// <summary>
		/// The initializer is always overwritten by the constructor.
		/// </summary>
		protected VHostsSecurity.HostingType type = VHostsSecurity.HostingType.Domain;
		#endregion
		#region Constructors
		protected HostingInformation(string _name, string _userName, string _path, VHostsSecurity.HostingType _type)
		{
			name = _name;
			userName = _userName;
			path = _path;
			type = _type;
		}
		#endregion
		#region Properties
		public string Name
		{
			get
			{
				return name;
			}
		}

		public string UserName
		{
			get
			{
				return userName;
			}
		}

		public string Path
		{
			get
			{
				return path;
			}
		}

		public VHostsSecurity.HostingType Type
		{
			get
			{
				return type;
			}
		}
		#endregion
	}
}
