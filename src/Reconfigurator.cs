using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

namespace reconfigurator
{
	/// <summary>
	/// The main window of the tool, with one button for each of its screens, and the start.
	/// </summary>
	public class Reconfigurator : Form
	{
		#region Fields
		/// <summary>
		/// The panel's configuration key, opened read-only.
		/// </summary>
		public static readonly RegistryKey zalnotorConfigKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Zalnotor");
		#endregion
		#region Constructors
		public Reconfigurator()
		{
			Text = "Zalnotor Reconfigurator";
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Fill;
			buttons.FlowDirection = FlowDirection.TopDown;
			buttons.Padding = new Padding(10);
			buttons.Controls.Add(ScreenButton("Check permissions", new EventHandler(checkPermissions_Click)));
			buttons.Controls.Add(ScreenButton("Change IP addresses", new EventHandler(changeIPAddresses_Click)));
			Controls.Add(buttons);
			ClientSize = new System.Drawing.Size(220, 90);
		}
		#endregion
		private static Button ScreenButton(string text, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.Width = 180;
			button.Click += click;
			return button;
		}

		private void checkPermissions_Click(object sender, EventArgs e)
		{
			using (SystemChecks screen = new SystemChecks())
				screen.ShowDialog(this);
		}

		private void changeIPAddresses_Click(object sender, EventArgs e)
		{
			using (ReconfigureIP screen = new ReconfigureIP())
				screen.ShowDialog(this);
		}

		/// <summary>
		/// Writes an entry to the event log.
		/// </summary>
		public static void AddToLog(string message, EventLogEntryType type)
		{
			EventLog.WriteEntry("Zalnotor Reconfigurator", message, type);
		}

		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new Reconfigurator());
		}
	}
}
