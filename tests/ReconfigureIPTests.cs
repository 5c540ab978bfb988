using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using reconfigurator;
using Xunit;

namespace tests
{
	public class ReconfigureIPTests : IDisposable
	{
		string mailState = Panel.StateFile("admin/bin/mailmng.state");
		ReconfigureIP screen;

		public ReconfigureIPTests()
		{
			File.Delete(mailState);
			File.Delete(Panel.StateFile("admin/bin64/websrvmng.state"));
			Environment.SetEnvironmentVariable("ZALNOTOR_MAIL_FEATURES", "LISTEN_ON_SINGLE_IP,IPV6");
			Panel.Sql("DELETE FROM IP_Addresses");
			// The tests expect the rows in this insert order until a sort. Masks come in two
			// forms, and Eth0 is capitalized for the name sort.
			Panel.Sql("INSERT INTO IP_Addresses (ip_address, mask, iface) VALUES ('192.0.2.20', '24', 'eth1'), ('192.0.2.3', '255.255.255.0', 'Eth0'), ('192.0.2.10', '24', 'eth2')");
			screen = new ReconfigureIP();
			screen.Show();
		}

		public void Dispose()
		{
			screen.Dispose();
		}

		ListView Addresses
		{
			get { return Panel.Find<ListView>(screen, "addresses"); }
		}

		string[] Messages
		{
			get { return Panel.Find<ListBox>(screen, "messages").Items.Cast<string>().ToArray(); }
		}

		string[] Column(int column)
		{
			return Addresses.Items.Cast<ListViewItem>().Select(item => item.SubItems[column].Text).ToArray();
		}

		void SetNewAddress(int row, string address)
		{
			Addresses.Items[row].Selected = true;
			Panel.Find<TextBox>(screen, "newAddress").Text = address;
			Panel.Find<Button>(screen, "change").PerformClick();
		}

		void Apply()
		{
			Panel.Find<Button>(screen, "apply").PerformClick();
		}

		[Fact]
		public void ApplyMovesTheMailPortsToTheNewAddresses()
		{
			SetNewAddress(0, "198.51.100.20");
			SetNewAddress(2, "198.51.100.10");
			Assert.Equal(new[] { "198.51.100.20", "192.0.2.3", "198.51.100.10" }, Column(3));

			Apply();

			Assert.Equal(new[] { "198.51.100.20", "198.51.100.10" }, File.ReadAllLines(mailState));
			Assert.Equal("started", File.ReadAllText(Panel.StateFile("admin/bin64/websrvmng.state")).Trim());
			Assert.Equal(new[] { "Stopping Zalnotor website", "The new IP addresses have been applied.", "Starting Zalnotor website" }, Messages);
		}

		[Fact]
		public void AnAddressThatHasTheMailPortsRollsBackTheOnesBefore()
		{
			File.WriteAllText(mailState, "198.51.100.10\n");
			SetNewAddress(0, "198.51.100.20");
			SetNewAddress(2, "198.51.100.10");

			Apply();

			Assert.Equal(new[] { "198.51.100.10" }, File.ReadAllLines(mailState));
			Assert.Contains("The mail ports are already assigned to 198.51.100.10", Messages[1]);
			Assert.Equal("Starting Zalnotor website", Messages.Last());
		}

		[Fact]
		public void IPv6AddressGetsNoMailPortsWithoutTheFeature()
		{
			// With IPV6 missing from the features, committing one entry directly, with no screen
			// or transaction, should write no state file.
			Environment.SetEnvironmentVariable("ZALNOTOR_MAIL_FEATURES", "LISTEN_ON_SINGLE_IP");
			IPAddressMap map = new IPAddressMap(new IPAddressInfo("eth0", IPAddress.Parse("192.0.2.3"), IPMask.None));
			map.New = new IPAddressInfo("eth0", IPAddress.Parse("2001:db8::1"), IPMask.None);

			new MailSiteReconfigure(map).Commit();

			Assert.False(File.Exists(mailState));
		}

		[Fact]
		public void ColumnClicksSortByAddressAndByNameBothWays()
		{
			// ColumnClick can only be raised from inside ListView, so its protected OnColumnClick
			// is invoked by reflection, which reaches addresses_ColumnClick.
			MethodInfo click = typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance);
			click.Invoke(Addresses, new object[] { new ColumnClickEventArgs(0) });
			// The expected ascending order, 10, 20, 3, is the order of the address text, not of
			// the numbers.
			Assert.Equal(new[] { "192.0.2.10", "192.0.2.20", "192.0.2.3" }, Column(0));
			click.Invoke(Addresses, new object[] { new ColumnClickEventArgs(0) });
			Assert.Equal(new[] { "192.0.2.3", "192.0.2.20", "192.0.2.10" }, Column(0));
			click.Invoke(Addresses, new object[] { new ColumnClickEventArgs(1) });
			Assert.Equal(new[] { "Eth0", "eth1", "eth2" }, Column(1));
			click.Invoke(Addresses, new object[] { new ColumnClickEventArgs(1) });
			Assert.Equal(new[] { "eth2", "eth1", "Eth0" }, Column(1));
		}

		[Fact]
		public void MistypedAddressIsRefused()
		{
			// 300 is out of range for an IPv4 part, so TryParse fails. Only the message is added,
			// and both column 3 and map.New keep the old address.
			SetNewAddress(0, "198.51.100.300");

			Assert.Equal(new[] { "\"198.51.100.300\" is not an IP address." }, Messages);
			Assert.Equal("192.0.2.20", Column(3)[0]);
			Assert.Equal(IPAddress.Parse("192.0.2.20"), ((IPAddressMap)Addresses.Items[0].Tag).New.Address);
		}
	}
}
