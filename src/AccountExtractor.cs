/*
 * Each of these six classes wraps one psaobsolete Wellknown account value in a parameterless
 * subclass of Account. Callers can then construct that account by type. Every constructor only
 * passes its value to the base constructor.
 */
using psaobsolete;
using Microsoft.Win32;

namespace reconfigurator
{
	public class SystemAccount : Account {
		public SystemAccount() : base(psaobsolete.Account.Wellknown.SYSTEM_ACCOUNT) { }
	}

	public class AdminsAccount : Account {
		public AdminsAccount() : base(psaobsolete.Account.Wellknown.ADMINISTRATORS) { }
	}

	public class AdminAccount : Account {
		public AdminAccount() : base(psaobsolete.Account.Wellknown.ADMIN_ACCOUNT) { }
	}

	public class UsersAccount : Account {
		public UsersAccount() : base(psaobsolete.Account.Wellknown.USERS) { }
	}

	public class EveryoneAccount : Account {
		public EveryoneAccount() : base(psaobsolete.Account.Wellknown.EVERYONE) { }
	}

	public class NetworkServiceAccount : Account {
		public NetworkServiceAccount() : base(psaobsolete.Account.Wellknown.NETWORK_SERVICE) { }
	}
}
