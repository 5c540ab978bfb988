/*
 * Shows the check named by the ZalnotorCheckAttribute on CheckZalnotorVirtualHostsSecurity and
 * runs it over every domain in the panel database. The check is built with this form, which offers
 * AddMessage, Progress and Canceled as public members. HostInfoList turns DomainInfo entries into
 * hosts from the domains and web_users tables.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using psaobsolete;

namespace reconfigurator
{
	/// <summary>
	/// The screen of checks: it runs CheckZalnotorVirtualHostsSecurity on the panel's domains and
	/// lists the messages that the check adds.
	/// </summary>
	public class SystemChecks : Form
	{
		/// <summary>
		/// The ToString of these names becomes the text of the Type column.
		/// </summary>
		public enum MessageType { Information, Exclamation, Error }

		#region Fields
		private CheckZalnotorVirtualHostsSecurity check;
		private bool canceled;
		private CheckBox checkOnly = new CheckBox();
		private ListView messages = new ListView();
		private Label status = new Label();
		#endregion
		#region Constructors
		public SystemChecks()
		{
			check = new CheckZalnotorVirtualHostsSecurity(this);
			// GetCustomAttribute gives null when the class has no ZalnotorCheckAttribute, and
			// reading Description below would then throw here.
			ZalnotorCheckAttribute attribute = (ZalnotorCheckAttribute)Attribute.GetCustomAttribute(
				typeof(CheckZalnotorVirtualHostsSecurity), typeof(ZalnotorCheckAttribute));
			Text = "Check permissions";
			ClientSize = new Size(700, 450);

			messages.Name = "messages";
			messages.Dock = DockStyle.Fill;
			messages.View = View.Details;
			messages.Columns.Add("Type", 90);
			messages.Columns.Add("Message", 580);

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 35;
			Button run = new Button();
			run.Name = "run";
			run.Text = "Run";
			run.Click += new EventHandler(run_Click);
			Button cancel = new Button();
			cancel.Name = "cancel";
			cancel.Text = "Cancel";
			cancel.Click += new EventHandler(cancel_Click);
			buttons.Controls.AddRange(new Control[] { run, cancel });

			status.Dock = DockStyle.Bottom;
			checkOnly.Name = "checkOnly";
			checkOnly.Text = "Check only";
			checkOnly.Dock = DockStyle.Top;
			Label description = new Label();
			description.Text = attribute.Description;
			description.Dock = DockStyle.Top;
			Label title = new Label();
			title.Text = attribute.Title;
			title.Font = new Font(Font, FontStyle.Bold);
			title.Dock = DockStyle.Top;

			// Docking runs from the last control added to the first. Title, description and
			// checkOnly stack at the top in that order, and status, then buttons, stack from the
			// bottom. Messages fills the rest.
			Controls.AddRange(new Control[] { messages, buttons, status, checkOnly, description, title });
		}
		#endregion
		#region Properties
		/// <summary>
		/// Set by the Cancel button; the check reads it between hosts.
		/// </summary>
		public bool Canceled
		{
			get { return canceled; }
		}
		#endregion
		public void AddMessage(MessageType type, string message)
		{
			messages.Items.Add(new ListViewItem(new string[] { type.ToString(), message })).EnsureVisible();
		}

		/// <summary>
		/// Shows what the check is working on in the status line.
		/// </summary>
		public void Progress(int percent, string message)
		{
			// percent is ignored; only the message text is shown.
			status.Text = message;
		}

		/// <summary>
		/// The hosts to check for the given domains: each domain whose hosting type
		/// DomainInformation.CheckedType accepts, followed by its web users.
		/// </summary>
		public static ArrayList HostInfoList(ArrayList domainList)
		{
			// One connection serves every query. A domain whose id matches no row adds nothing.
			ArrayList hosts = new ArrayList();
			using (PSAMySQLDatabase db = new PSAMySQLDatabase())
			{
				foreach (DomainInfo domain in domainList)
				{
					foreach (DataRow row in db.Select("SELECT htype, sys_user, path FROM domains WHERE id = ?", domain.Id).Rows)
					{
						string htype = (string)row["htype"];
						if (!DomainInformation.CheckedType(htype))
							continue;
						string userName = (string)row["sys_user"];
						hosts.Add(new DomainInformation(domain.Name, userName, (string)row["path"], htype));
						// Web users come right after their domain and take its sys_user as parent
						// user. A rejected domain drops its web users too.
						foreach (DataRow webuser in db.Select("SELECT name, sys_user, path FROM web_users WHERE dom_id = ?", domain.Id).Rows)
							hosts.Add(new WebuserInformation(domain.Name, (string)webuser["name"], (string)webuser["sys_user"], userName, (string)webuser["path"]));
					}
				}
			}
			return hosts;
		}

		private void run_Click(object sender, EventArgs e)
		{
			// Reset on every run, so a Cancel from an earlier run cannot stop this one.
			canceled = false;
			messages.Items.Clear();
			try
			{
				ArrayList domainList = new ArrayList();
				using (PSAMySQLDatabase db = new PSAMySQLDatabase())
					foreach (DataRow row in db.Select("SELECT id, name FROM domains ORDER BY name").Rows)
						domainList.Add(new DomainInfo((string)row["name"], row["id"].ToString()));
				check.DomainList = domainList;
				check.ReadOnly = checkOnly.Checked;
				check.Run();
			}
			catch (Exception exception)
			{
				// Any exception, from the database or the check, becomes one Error row after the
				// messages already listed.
				AddMessage(MessageType.Error, exception.Message);
			}
		}

		private void cancel_Click(object sender, EventArgs e)
		{
			canceled = true;
		}
	}
}
