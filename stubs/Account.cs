// Stand-in for psaobsolete.Account, the panel library's Windows account: it only keeps which
// well-known account it stands for.
namespace psaobsolete
{
	public class Account
	{
		public enum Wellknown { SYSTEM_ACCOUNT, ADMINISTRATORS, ADMIN_ACCOUNT, USERS, EVERYONE, NETWORK_SERVICE }

		protected Wellknown wellknown;

		public Account(Wellknown account)
		{
			wellknown = account;
		}
	}
}
