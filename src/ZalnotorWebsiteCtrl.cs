/*
 * Stops or starts the Zalnotor website by running websrvmng.exe with the matching flag. It first
 * raises ChangedState with a status message and the target state: false for stop, true for start.
 */
using System.ServiceProcess;
using System.Management;
using System.Windows.Forms;
using System.DirectoryServices;
using Microsoft.Win32;

namespace reconfigurator
{
	public class ZalnotorWebsiteCtrl
	{
		public event ZalnotorWebsiteStateChangedDelegate ChangedState;

		public void StopZalnotorWebsite()
		{
			this.ChangedState("Stopping Zalnotor website", false);
			Utility.execUtil("websrvmng.exe", "--stop-zalnotor-website", true);
		}

		public void StartZalnotorWebsite()
		{
			this.ChangedState("Starting Zalnotor website", true);
			Utility.execUtil("websrvmng.exe", "--start-zalnotor-website", true);
		}
	}
}
