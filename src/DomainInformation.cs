/*
 * Domain hosting entry that also carries a hosting type string. The string is compared
 * case-insensitively with vrt_hst, std_fwd and frm_fwd, and a null or other value makes
 * UnknownHtype true. CheckedType applies the same comparison to a raw string.
 */
using System;

using psaobsolete;

namespace reconfigurator
{
	internal class DomainInformation : HostingInformation
	{
		#region Fields
		protected string htype;
		#endregion
		#region Constructors
		public DomainInformation(string _name, string _userName, string _path, string _htype)
			: base(_name, _userName, _path, VHostsSecurity.HostingType.Domain)
		{
			htype = _htype;
		}
		#endregion
		#region Properties
		public string Htype
		{
			get
			{
				return htype;
			}
		}

		public bool VrtHst
		{
			get
			{
				return String.Compare("vrt_hst", Htype, true) == 0;
			}
		}

		public bool StdFwd
		{
			get
			{
				return String.Compare("std_fwd", Htype, true) == 0;
			}
		}

		public bool FrmFwd
		{
			get
			{
				return String.Compare("frm_fwd", Htype, true) == 0;
			}
		}

		public bool UnknownHtype
		{
			get
			{
				return !VrtHst && !StdFwd && !FrmFwd;
			}
		}
		#endregion
		#region Public static methods
		/// <summary>
		/// True only for vrt_hst and frm_fwd, matching the two domain cases Run's switch can check.
		/// std_fwd and unknown types give false.
		/// </summary>
		public static bool CheckedType(string htype)
		{
			return String.Compare("vrt_hst", htype, true) == 0 ||
				String.Compare("frm_fwd", htype, true) == 0;
		}
		#endregion
	}
}
