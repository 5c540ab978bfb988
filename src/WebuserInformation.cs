/*
 * Web-user hosting entry that fixes the type to Webuser and adds the parent user and domain name.
 * Run passes ParentUser to CheckPermissions. The constructor takes the domain name first, unlike
 * the base order.
 */
using psaobsolete;

namespace reconfigurator
{
	internal class WebuserInformation : HostingInformation
	{
		#region Fields
		protected string parentUser;
		protected string domainName;
		#endregion
		#region Constructors
		public WebuserInformation(string _domainName, string _name, string _userName, string _parentUser, string _path) : base(_name, _userName, _path, VHostsSecurity.HostingType.Webuser)
		{
			parentUser = _parentUser;
			domainName = _domainName;
		}
		#endregion
		#region Properties
		public string ParentUser
		{
			get
			{
				return parentUser;
			}
		}

		public string DomainName
		{
			get
			{
				return domainName;
			}
		}
		#endregion
	}
}
