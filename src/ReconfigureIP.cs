/*
 * Loads the panel's IP addresses, lets the user give the selected row a new address, and applies
 * the changed ones. Each IPAddressMap sits both in maps and as the Tag of its list row. As a
 * result, change_Click edits the same object that apply_Click later reads.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

using psaobsolete;

namespace reconfigurator
{
	/// <summary>
	/// The screen of IP addresses: a new address is given for the panel's addresses, and Apply moves
	/// the mail ports to the new ones while the panel website is stopped.
	/// </summary>
	public class ReconfigureIP : Form
	{
		#region Fields
		/// <summary>
		/// Keeps query order until a column click sorts it. FillList rebuilds the rows in whatever
		/// order this holds.
		/// </summary>
		private ArrayList maps = new ArrayList();
		/// <summary>
		/// -1 matches no column, so the first click on any sortable column sorts ascending.
		/// </summary>
		private int sortColumn = -1;
		private bool ascending;
		private ListView addresses = new ListView();
		private TextBox newAddress = new TextBox();
		private ProgressBar progressBar = new ProgressBar();
		private ListBox messages = new ListBox();
		#endregion
		#region Constructors
		public ReconfigureIP()
		{
			Text = "Change IP addresses";
			ClientSize = new Size(600, 400);

			addresses.Name = "addresses";
			addresses.Dock = DockStyle.Fill;
			addresses.View = View.Details;
			addresses.FullRowSelect = true;
			addresses.MultiSelect = false;
			addresses.HideSelection = false;
			addresses.Columns.Add("IP address", 150);
			addresses.Columns.Add("Interface", 150);
			addresses.Columns.Add("Mask", 120);
			addresses.Columns.Add("New IP address", 150);
			addresses.ColumnClick += new ColumnClickEventHandler(addresses_ColumnClick);

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 35;
			newAddress.Name = "newAddress";
			newAddress.Width = 200;
			Button change = new Button();
			change.Name = "change";
			change.Text = "Set new address";
			change.AutoSize = true;
			change.Click += new EventHandler(change_Click);
			Button apply = new Button();
			apply.Name = "apply";
			apply.Text = "Apply";
			apply.Click += new EventHandler(apply_Click);
			buttons.Controls.AddRange(new Control[] { newAddress, change, apply });

			progressBar.Dock = DockStyle.Bottom;
			messages.Name = "messages";
			messages.Dock = DockStyle.Bottom;
			messages.Height = 100;
			Controls.AddRange(new Control[] { addresses, buttons, progressBar, messages });

			// Every map starts with New equal to Old. An address counts as changed only after
			// change_Click gives it another one.
			using (PSAMySQLDatabase db = new PSAMySQLDatabase())
				foreach (DataRow row in db.Select("SELECT ip_address, mask, iface FROM IP_Addresses").Rows)
					maps.Add(new IPAddressMap(new IPAddressInfo((string)row["iface"],
						IPAddress.Parse((string)row["ip_address"]), IPMask.Parse((string)row["mask"]))));
			FillList();
		}
		#endregion
		private void FillList()
		{
			addresses.Items.Clear();
			foreach (IPAddressMap map in maps)
			{
				ListViewItem item = new ListViewItem(new string[] {
					map.Old.Address.ToString(), map.Old.Name, map.Old.Mask.ToString(), map.New.Address.ToString() });
				item.Tag = map;
				addresses.Items.Add(item);
			}
		}

		/// <summary>
		/// Sorts by address or by name, ascending, then descending on the next click on the same
		/// column.
		/// </summary>
		private void addresses_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Mask and New address do not sort. This returns before sortColumn is set, so such a
			// click leaves the toggle as it was.
			if (e.Column > 1)
				return;
			// Example: from sortColumn -1, a click on column 0 gives ascending true. A second
			// click on 0 gives !true, which is descending. A click on column 1 then differs from 0
			// and restarts ascending.
			ascending = e.Column != sortColumn || !ascending;
			sortColumn = e.Column;
			if (e.Column == 0)
				maps.Sort(ascending ? (IComparer)new IPAddressAscendingComparer() : new IPAddressDescendingComparer());
			else
				maps.Sort(ascending ? (IComparer)new NameAscendingComparer() : new NameDescendingComparer());
			FillList();
		}

		private void change_Click(object sender, EventArgs e)
		{
			// Without a selected row the click does nothing and adds no message.
			if (addresses.SelectedItems.Count == 0)
				return;
			IPAddress address;
			if (!IPAddress.TryParse(newAddress.Text.Trim(), out address))
			{
				messages.Items.Add(String.Format("\"{0}\" is not an IP address.", newAddress.Text));
				return;
			}
			ListViewItem item = addresses.SelectedItems[0];
			IPAddressMap map = (IPAddressMap)item.Tag;
			// Name and mask always come from Old. Giving back the old address makes the map
			// unchanged again, and apply skips it.
			map.New = new IPAddressInfo(map.Old.Name, address, map.Old.Mask);
			item.SubItems[3].Text = address.ToString();
		}

		/// <summary>
		/// Moves the mail ports of each changed address while the panel website is stopped; the
		/// website is started again whatever happens.
		/// </summary>
		private void apply_Click(object sender, EventArgs e)
		{
			ZalnotorWebsiteCtrl website = new ZalnotorWebsiteCtrl();
			website.ChangedState += new ZalnotorWebsiteStateChangedDelegate(website_ChangedState);
			try
			{
				website.StopZalnotorWebsite();
				ReconfigureIPTransaction transaction = new ReconfigureIPTransaction();
				// Equals compares address values, so only changed maps become entries. With none,
				// the success message is still shown.
				foreach (IPAddressMap map in maps)
					if (!map.New.Address.Equals(map.Old.Address))
						transaction.Add(new MailSiteReconfigure(map));
				Progress progress = new Progress();
				progress.ProgressBar = progressBar;
				// When an entry throws, the earlier ones are rolled back and the exception is
				// rethrown. The success line is then skipped, and the catch lists the message
				// instead.
				transaction.Commit(progress);
				messages.Items.Add("The new IP addresses have been applied.");
			}
			catch (Exception exception)
			{
				messages.Items.Add(exception.Message);
			}
			// Runs after success and failure alike, so the website is restarted either way. A
			// failure here is listed too.
			try
			{
				website.StartZalnotorWebsite();
			}
			catch (Exception exception)
			{
				messages.Items.Add(exception.Message);
			}
		}

		private void website_ChangedState(string message, bool state)
		{
			messages.Items.Add(message);
		}
	}
}
