/*
 * Calls the Windows service control manager through P/Invoke to create a service, change its logon
 * account and display name, and read back its configuration. Each public method opens its own
 * manager handle and, where needed, a service handle. A zero handle or a failed call becomes a
 * parameterless Win32Exception built from the last error, and any handles obtained are closed in a
 * finally block. No state is shared between calls. Strings cross the boundary as ANSI, because the
 * DllImports use the default ANSI character set and the LPStr marshaling.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Management;
using System.Windows.Forms;
using System.DirectoryServices;
using System.ComponentModel;
using Microsoft.Win32;

namespace reconfigurator
{
	class ServiceConfigurator
	{
		/// <summary>
		/// Field order and sequential layout must match the native QUERY_SERVICE_CONFIG that
		/// QueryServiceConfig writes, so that PtrToStructure reads each string pointer in the
		/// buffer into a managed string.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct QUERY_SERVICE_CONFIG
		{
			public Int32 dwServiceType;
			public Int32 dwStartType;
			public Int32 dwErrorControl;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpBinaryPathName;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpLoadOrderGroup;
			public Int32 dwTagId;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpDependencies;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpServiceStartName;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpDisplayName;
		}



#region Native methods

		/// <summary>
		/// 983103 is 0xF003F: STANDARD_RIGHTS_REQUIRED (983040) plus the six SC_MANAGER bits below
		/// (1+2+4+8+16+32 = 63).
		/// </summary>
		const int SC_MANAGER_ALL_ACCESS = 983103;
		const int SERVICE_INTERACTIVE_PROCESS = 256;
		/// <summary>
		/// Passed as -1 (0xFFFFFFFF) for the type, start and error-control arguments of
		/// ChangeServiceConfig, so those settings stay as they are.
		/// </summary>
		const int SERVICE_NO_CHANGE = -1;

		const int STANDARD_RIGHTS_REQUIRED = 983040;

		const int SC_MANAGER_CONNECT = 1;
		const int SC_MANAGER_CREATE_SERVICE = 2;
		const int SC_MANAGER_ENUMERATE_SERVICE = 4;
		const int SC_MANAGER_LOCK = 8;
		const int SC_MANAGER_QUERY_LOCK_STATUS = 16;
		const int SC_MANAGER_MODIFY_BOOT_CONFIG = 32;

		const int SERVICE_QUERY_CONFIG = 1;
		const int SERVICE_CHANGE_CONFIG = 2;
		const int SERVICE_QUERY_STATUS = 4;
		const int SERVICE_ENUMERATE_DEPENDENTS = 8;
		const int SERVICE_START = 16;
		const int SERVICE_STOP = 32;
		const int SERVICE_PAUSE_CONTINUE = 64;
		const int SERVICE_INTERROGATE = 128;
		const int SERVICE_USER_DEFINED_CONTROL = 256;

		/// <summary>
		/// Adds up to 983040 | 511 = 983551 (0xF01FF), since the nine service bits 1 through 256
		/// sum to 511.
		/// </summary>
		const int SERVICE_ALL_ACCESS = STANDARD_RIGHTS_REQUIRED |
							SERVICE_QUERY_CONFIG |
							SERVICE_CHANGE_CONFIG |
							SERVICE_QUERY_STATUS |
							SERVICE_ENUMERATE_DEPENDENTS |
							SERVICE_START |
							SERVICE_STOP |
							SERVICE_PAUSE_CONTINUE |
							SERVICE_INTERROGATE |
							SERVICE_USER_DEFINED_CONTROL;

		const int SERVICE_WIN32_OWN_PROCESS = 16;

		const int SERVICE_AUTO_START = 2;

		const int SERVICE_ERROR_IGNORE = 0;
		const int SERVICE_ERROR_NORMAL = 1;
		const int SERVICE_ERROR_SEVERE = 2;
		const int SERVICE_ERROR_CRITICAL = 3;


		/// <summary>
		/// SetLastError = true lets each parameterless Win32Exception pick up the error code from
		/// the failing call.
		/// </summary>
		[DllImport("Advapi32.dll", SetLastError = true)]
		private static extern IntPtr OpenSCManager(IntPtr lpMachineName, IntPtr lpDatabaseName, Int32 dwDesiredAccess);

		[DllImport("Advapi32.dll", SetLastError = true)]
		private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, Int32 dwDesiredAccess);

		[DllImport("Advapi32.dll", SetLastError = true)]
		private static extern bool QueryServiceConfig(IntPtr hService, IntPtr lpServiceConfig, Int32 cbBufSize, out Int32 pcbBytesNeeded);

		[DllImport("Advapi32.dll")]
		private static extern bool CloseServiceHandle(IntPtr hSCObject);

		[DllImport("Advapi32.dll", SetLastError = true)]
		private static extern bool ChangeServiceConfig(IntPtr hService,
														Int32 dwServiceType,
														Int32 dwStartType,
														Int32 dwErrorControl,
														[MarshalAs(UnmanagedType.LPStr)] string lpBinaryPathName,
														[MarshalAs(UnmanagedType.LPStr)] string lpLoadOrderGroup,
														IntPtr lpdwTagId,
														[MarshalAs(UnmanagedType.LPStr)] string lpDependencies,
														[MarshalAs(UnmanagedType.LPStr)] string lpServiceStartName,
														[MarshalAs(UnmanagedType.LPStr)] string lpPassword,
														[MarshalAs(UnmanagedType.LPStr)] string lpDisplayName);

	  
		[DllImport("Advapi32.dll", SetLastError = true)]
		static extern IntPtr CreateService(IntPtr hService, string lpServiceName, string lpServiceDisplayName, Int32 dwDesiredAccess, Int32 dwServiceType, Int32 dwStartType, Int32 dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword);
#endregion


		/// <summary>
		/// Passes null dependencies, account and password; for CreateService, a null start name
		/// means the service runs as LocalSystem.
		/// </summary>
		public static void CreateSystemService(string serviceName, string displayName, string binaryFileName)
		{
			CreateSystemService(serviceName, displayName, binaryFileName, null, null, null);
		}
		public static void CreateSystemService(string serviceName, string displayName, string binaryFileName,
			string dependencies, string loginName, string password)
		{
			// Both handles start at zero so the finally block closes only what was actually
			// opened.
			IntPtr sc_handle = IntPtr.Zero;
			IntPtr svc_handle = IntPtr.Zero;
			try
			{
				sc_handle = OpenSCManager(IntPtr.Zero, IntPtr.Zero, SC_MANAGER_ALL_ACCESS);

				if (sc_handle.ToInt32() == 0)
				{
					throw new System.ComponentModel.Win32Exception();
				}

				// Registers an own-process, auto-start service with normal error control, an empty
				// load-order group and no tag; the returned handle is only used to be closed.
				svc_handle = CreateService(sc_handle, serviceName, displayName, SERVICE_ALL_ACCESS, SERVICE_WIN32_OWN_PROCESS,
					SERVICE_AUTO_START, SERVICE_ERROR_NORMAL, binaryFileName, "", IntPtr.Zero,
					dependencies, loginName, password);
				if (svc_handle.ToInt32() == 0)
				{
					throw new System.ComponentModel.Win32Exception();
				}
			}
			finally
			{
				// The service handle is closed before the manager handle it came from.
				if (svc_handle.ToInt32() != 0)
				{
					CloseServiceHandle(svc_handle);
				}
				if (sc_handle.ToInt32() != 0)
				{
					CloseServiceHandle(sc_handle);
				}
			}
		}
		/// <summary>
		/// Opens the service with SERVICE_CHANGE_CONFIG only. Type, start and error control are set
		/// to no-change, and path, group and dependencies are passed as null. Only the logon
		/// account, the password and the display name (taken from descr) are written; a null descr
		/// leaves the display name unchanged.
		/// </summary>
		public static void ChangeAccount(string serviceName, string username, string password, string descr)
		{
			IntPtr sc_handle = IntPtr.Zero;
			IntPtr svc_handle = IntPtr.Zero;

			try
			{
				sc_handle = OpenSCManager(IntPtr.Zero, IntPtr.Zero, SC_MANAGER_ALL_ACCESS);

				if (sc_handle.ToInt32() == 0)
				{
					throw new System.ComponentModel.Win32Exception();
				}

				svc_handle = OpenService(sc_handle, serviceName, SERVICE_CHANGE_CONFIG);

				if (svc_handle.ToInt32() == 0)
				{
					throw new System.ComponentModel.Win32Exception();
				}

				if (!ChangeServiceConfig(svc_handle, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE,
					null, null, IntPtr.Zero, null, username, password, descr))
				{
					throw new System.ComponentModel.Win32Exception();
				}
			}
			finally
			{
				if (svc_handle.ToInt32() != 0)
				{
					CloseServiceHandle(svc_handle);
				}
				if (sc_handle.ToInt32() != 0)
				{
					CloseServiceHandle(sc_handle);
				}
			}
		}

		/// <summary>
		/// Passes null as the display name, so only the account and password change.
		/// </summary>
		public static void ChangeAccount(string serviceName, string username, string password)
		{
			ChangeAccount(serviceName, username, password, null);
		}

		/// <summary>
		/// Uses the two-call pattern. The first QueryServiceConfig with a zero-size buffer only
		/// reports the size needed. The second call fills a buffer of that size.
		/// </summary>
		public static QUERY_SERVICE_CONFIG GetServiceInfo(string serviceName)
		{
			IntPtr sc_handle = IntPtr.Zero;
			IntPtr svc_handle = IntPtr.Zero;
			IntPtr buf = IntPtr.Zero;

			try
			{
				sc_handle = OpenSCManager(IntPtr.Zero, IntPtr.Zero, SC_MANAGER_ALL_ACCESS);

				if (sc_handle.ToInt32() <= 0)
				{
					throw new System.ComponentModel.Win32Exception();
				}

				svc_handle = OpenService(sc_handle, serviceName, SERVICE_QUERY_CONFIG);

				if (svc_handle.ToInt32() <= 0)
				{
					throw new System.ComponentModel.Win32Exception();
				}

				Int32 bytesNeeded;

				// The sizing call is expected to fail; only a failure that reports no needed size
				// is treated as a real error.
				if (!QueryServiceConfig(svc_handle, buf, 0, out bytesNeeded))
				{
					if (bytesNeeded == 0)
					{
						throw new System.ComponentModel.Win32Exception();
					}
				}

				// The buffer lives on the unmanaged heap and is released in the finally block on
				// every path.
				buf = Marshal.AllocHGlobal(bytesNeeded);

				if (!QueryServiceConfig(svc_handle, buf, bytesNeeded, out bytesNeeded))
				{
					throw new System.ComponentModel.Win32Exception();
				}

				// PtrToStructure builds managed strings from the buffer, so freeing the buffer
				// afterwards leaves the returned config intact.
				return (QUERY_SERVICE_CONFIG)Marshal.PtrToStructure(buf, typeof(QUERY_SERVICE_CONFIG));
			}
			finally
			{
				// Frees the buffer first, then closes the service handle and the manager handle.
				if (buf != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(buf);
				}
				if (svc_handle.ToInt32() != 0)
				{
					CloseServiceHandle(svc_handle);
				}
				if (sc_handle.ToInt32() != 0)
				{
					CloseServiceHandle(sc_handle);
				}
			}
		}
	}
}
