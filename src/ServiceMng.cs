/*
 * Starts and stops Windows services through ServiceController. It also reads or writes a service's
 * DisplayName, Description, Start and ImagePath values directly under
 * HKLM\SYSTEM\CurrentControlSet\Services. StartStopService recurses over related services before
 * acting on the target. It pumps Application.DoEvents while polling, so a WinForms UI keeps
 * processing messages. The registry helpers do nothing, or return an empty string, when the
 * service key is absent.
 */
using System;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;
using System.IO;


namespace reconfigurator
{
	// all services which are dependent should be stopped
	public class ServiceMng
	{
		/// <summary>
		/// Pending start and continue count as active; paused, pause-pending, stop-pending and
		/// stopped do not.
		/// </summary>
		public static bool IsActive(ServiceController controller) {
			switch (controller.Status) {
				case ServiceControllerStatus.StartPending:
				case ServiceControllerStatus.Running:
				case ServiceControllerStatus.ContinuePending:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// When starting, services this one depends on are started first. When stopping, its
		/// dependents are stopped first, recursively. If the service is already in the requested
		/// state, it only waits up to 30 s for the final status.
		/// </summary>
		public static void StartStopService(ServiceController controller, bool start) {
			try {
				int timeoutSec = 30;
				if (IsActive(controller) != start) {
					ServiceController[] dependentServices;
					if (start)
						dependentServices = controller.ServicesDependedOn;
					else
						dependentServices = controller.DependentServices;

					foreach (ServiceController service in dependentServices) {
						StartStopService(service, start);
					}

					// The status is captured before Start/Stop so the first loop can see when it
					// changes: up to 100 × 100 ms = 10 s.
					ServiceControllerStatus currentStatus = controller.Status;

					if (start)
						controller.Start();
					else
						controller.Stop();

					// wait until operation has started
					for (int i = 0; i < 100 && controller.Status == currentStatus; i++) {
						Thread.Sleep(100);
						controller.Refresh();
						Application.DoEvents();
					}

					// wait until request is complete
					for (int i = 0; i < 3000 && controller.Status == (start ? ServiceControllerStatus.StartPending : ServiceControllerStatus.StopPending); i++) {
						Thread.Sleep(100);
						controller.Refresh();
						Application.DoEvents();
					}
					// After polling, the final WaitForStatus allows only 5 s more.
					timeoutSec = 5;
				}
				controller.WaitForStatus(start ? ServiceControllerStatus.Running: ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(timeoutSec));
			}
			catch (Exception ex)
			{
				// Any failure, including from a recursive call, is rethrown with the service name
				// and the inner exception kept.
				throw new Exception(String.Format("Cannot start service {0}. System error is: {1}", controller.ServiceName, ex.Message), ex);
			}
		}
		/// <summary>
		/// Matches the service name, not the display name, ignoring case; returns null when no
		/// installed service matches.
		/// </summary>
		public static ServiceController Controller(string name)
		{
			ServiceController[] array = ServiceController.GetServices();

			foreach (ServiceController sc in array)
				if ( String.Compare(name, sc.ServiceName, true) == 0 )
					return sc;
			return null;
		}

		public static void SetServiceDisplayNameAndDescription(string serviceName, string displayName, string description)
		{
			using (RegistryKey keyService = Registry.LocalMachine.OpenSubKey(String.Format(@"SYSTEM\CurrentControlSet\Services\{0}", serviceName), true))
			{
				if (keyService != null)
				{
					keyService.SetValue("DisplayName", displayName);
					keyService.SetValue("Description", description);
				}
			}
		}

		/// <summary>
		/// An int is stored as a DWORD; in Windows, Start values such as 2 mean automatic, 3 manual
		/// and 4 disabled.
		/// </summary>
		public static void ChangeServiceStartMode(string serviceName, int mode)
		{
			using (RegistryKey keyService = Registry.LocalMachine.OpenSubKey(String.Format(@"SYSTEM\CurrentControlSet\Services\{0}", serviceName), true))
			{
				if (keyService != null)
				{
					keyService.SetValue("Start", mode);
				}
			}
		}


		/// <summary>
		/// A quoted path yields the text inside the quotes: "\"C:\a b\x.exe\" -k" gives C:\a
		/// b\x.exe. Without a closing quote, it gives everything after the opening one. An unquoted
		/// path is cut back at its last space until it names an existing file: "C:\svc\x.exe -run"
		/// tries the whole string, then C:\svc\x.exe. It returns "" when no spaces remain.
		/// </summary>
		public static string ServiceImagePath(string serviceName)
		{
			using (RegistryKey keyService = Registry.LocalMachine.OpenSubKey(String.Format(@"SYSTEM\CurrentControlSet\Services\{0}", serviceName)))
			{
				if (keyService == null) return "";
				string imagePath = (string) keyService.GetValue("ImagePath");
				if (imagePath == null) return "";

				int index;
				if ('"' == imagePath[0])
				{
					index = imagePath.IndexOf('"', 1);
					if (index > 0)
						return imagePath.Substring(1, index-1);
					return imagePath.Substring(1);
				}

				string path=imagePath;
				while (!File.Exists(path))
				{
					index=path.LastIndexOf(' ');
					if (index <= 0) return "";
					path = path.Substring(0, index);
				}
				return path;
			}
		}
		/// <summary>
		/// Stores the path as a string value, replacing the command line the service manager
		/// launches.
		/// </summary>
		public static void ChangeServiceImagePath(string serviceName, string imagePath)
		{
			using (RegistryKey keyService = Registry.LocalMachine.OpenSubKey(String.Format(@"SYSTEM\CurrentControlSet\Services\{0}", serviceName), true))
			{
				if (keyService != null)
				{
					keyService.SetValue("ImagePath", imagePath);
				}
			}
		}
	}
}
