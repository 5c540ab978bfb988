/*
 * Runs the permission check against domains that point into a fresh temporary folder, after
 * emptying domains and web_users. Folder makes a folder holding an empty index.html. Domain
 * inserts a row whose sys_user is the name plus -user and returns its id. Run clicks Run and
 * returns each message as "Type: text".
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mono.Unix;
using reconfigurator;
using Xunit;

namespace tests
{
	public class SystemChecksTests : IDisposable
	{
		/// <summary>
		/// A new Guid for each instance, so tests never share a folder.
		/// </summary>
		string root = Path.Combine(Path.GetTempPath(), "zalnotor-" + Guid.NewGuid());

		public SystemChecksTests()
		{
			Directory.CreateDirectory(root);
			Panel.Sql("DELETE FROM domains");
			Panel.Sql("DELETE FROM web_users");
		}

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		string Folder(string name)
		{
			string path = Path.Combine(root, name);
			Directory.CreateDirectory(path);
			File.WriteAllText(Path.Combine(path, "index.html"), "");
			return path;
		}

		int Domain(string name, string htype, string path)
		{
			Panel.Sql("INSERT INTO domains (name, htype, sys_user, path) VALUES (?, ?, ?, ?)", name, htype, name + "-user", path);
			return Domain(name);
		}

		int Domain(string name)
		{
			using (psaobsolete.PSAMySQLDatabase db = new psaobsolete.PSAMySQLDatabase())
				return Convert.ToInt32(db.Select("SELECT id FROM domains WHERE name = ?", name).Rows[0][0]);
		}

		string[] Run(bool checkOnly, bool cancelAtFirstHost)
		{
			using (SystemChecks screen = new SystemChecks())
			{
				screen.Show();
				Panel.Find<CheckBox>(screen, "checkOnly").Checked = checkOnly;
				if (cancelAtFirstHost)
					screen.BeginInvoke(new MethodInvoker(Panel.Find<Button>(screen, "cancel").PerformClick));
				Panel.Find<Button>(screen, "run").PerformClick();
				return Panel.Find<ListView>(screen, "messages").Items.Cast<ListViewItem>()
					.Select(item => item.SubItems[0].Text + ": " + item.SubItems[1].Text).ToArray();
			}
		}

		[Theory]
		[InlineData(false, "found and fixed")]
		[InlineData(true, "found")]
		public void ChecksThePermissionsOfTheDomains(bool checkOnly, string found)
		{
			string alpha = Folder("alpha");
			UnixFileInfo open = new UnixFileInfo(Path.Combine(alpha, "index.html"));
			open.FileAccessPermissions |= FileAccessPermissions.OtherWrite;
			int alphaId = Domain("alpha.test", "vrt_hst", alpha);
			Panel.Sql("INSERT INTO web_users (dom_id, name, sys_user, path) VALUES (?, 'alice', 'alice-user', ?)", alphaId, Folder("alice"));
			Domain("beta.test", "frm_fwd", Folder("beta"));
			Domain("delta.test", "vrt_hst", Path.Combine(root, "missing"));
			// std_fwd is not a checked type, so gamma should never be mentioned.
			Domain("gamma.test", "std_fwd", Folder("gamma"));

			string[] messages = Run(checkOnly, false);

			Assert.Contains("Exclamation: Zalnotor Reconfigurator has " + found + " permissions problems on " + open.FullName + ".", messages);
			Assert.Contains("Information: Checking the alice permissions passed successfully.", messages);
			Assert.Contains("Information: Checking the beta.test permissions passed successfully.", messages);
			Assert.Contains("Information: Zalnotor Reconfigurator has found permissions problems on delta.test, but was unable to fix the permissions due to the errors shown above.", messages);
			Assert.DoesNotContain(messages, message => message.Contains("gamma"));
			// The four checked hosts are alpha, alice, beta and delta. Alice and beta are clean;
			// alpha has the open file and delta the missing folder.
			Assert.Equal(new[] { "Information: Total checked: 4.", "Information: Without security problems: 2.", "Information: With security problems: 2." },
				messages.Skip(messages.Length - 3));
			// Refresh re-reads the file's status, so the change made by the check is seen.
			open.Refresh();
			Assert.Equal(checkOnly, (open.FileAccessPermissions & FileAccessPermissions.OtherWrite) != 0);
		}

		[Fact]
		public void HostInfoListKeepsVirtualHostsAndFrameForwardingWithTheirWebUsers()
		{
			ArrayList domains = new ArrayList();
			// VRT_HST is upper case, yet the test expects it kept, with std_fwd and none dropped.
			foreach (string htype in new[] { "VRT_HST", "frm_fwd", "std_fwd", "none" })
			{
				int id = Domain(htype + ".test", htype, "/" + htype);
				Panel.Sql("INSERT INTO web_users (dom_id, name, sys_user, path) VALUES (?, ?, ?, ?)", id, "web-" + htype, "web-user", "/web/" + htype);
				domains.Add(new DomainInfo(htype + ".test", id.ToString()));
			}

			ArrayList hosts = SystemChecks.HostInfoList(domains);

			Assert.Equal(new[] { "VRT_HST.test", "web-VRT_HST", "frm_fwd.test", "web-frm_fwd" }, hosts.Cast<HostingInformation>().Select(host => host.Name));
			DomainInformation frameForwarding = (DomainInformation)hosts[2];
			Assert.Equal("frm_fwd.test-user", frameForwarding.UserName);
			Assert.Equal("/frm_fwd", frameForwarding.Path);
			WebuserInformation webuser = (WebuserInformation)hosts[1];
			Assert.Equal("VRT_HST.test-user", webuser.ParentUser);
			Assert.Equal("web-user", webuser.UserName);
			Assert.Equal("/web/VRT_HST", webuser.Path);
		}

		[Fact]
		public void CancelStopsTheCheckBetweenHosts()
		{
			Domain("alpha.test", "vrt_hst", Folder("alpha"));
			Domain("beta.test", "vrt_hst", Folder("beta"));

			// Cancel is queued before Run, so only alpha.test, first in name order, should be
			// checked.
			string[] messages = Run(false, true);

			Assert.Contains("Information: Checking the alpha.test permissions passed successfully.", messages);
			Assert.DoesNotContain(messages, message => message.Contains("beta.test"));
			Assert.Contains("Information: Without security problems: 1.", messages);
		}
	}
}
