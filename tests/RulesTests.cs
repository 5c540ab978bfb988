/*
 * Tests work against the live local-machine registry and a real WinForms ProgressBar. They check
 * how ServiceMng reads and writes a service's image path and start mode, how IPMask parses and
 * prints masks, and how Progress maps steps onto the bar.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using reconfigurator;
using Xunit;

namespace tests
{
	public class RulesTests
	{
		const string Service = "zalnotor-test";
		const string ServiceKey = @"SYSTEM\CurrentControlSet\Services\" + Service;

		[Fact]
		public void ServiceImagePathIsReadFromTheRegistry()
		{
			// The false argument means a missing key is not an error, so the test starts clean and
			// expects an empty path for an absent service.
			Registry.LocalMachine.DeleteSubKeyTree(ServiceKey, false);
			Assert.Equal("", ServiceMng.ServiceImagePath(Service));
			Registry.LocalMachine.CreateSubKey(ServiceKey).Close();
			try
			{
				// The expected path drops both the quotes and the trailing arguments.
				ServiceMng.ChangeServiceImagePath(Service, "\"C:\\Program Files\\x\\svc.exe\" -k run");
				Assert.Equal("C:\\Program Files\\x\\svc.exe", ServiceMng.ServiceImagePath(Service));

				string folder = Path.Combine(Path.GetTempPath(), "zalnotor service");
				Directory.CreateDirectory(folder);
				string program = Path.Combine(folder, "svc.exe");
				File.WriteAllText(program, "");
				// This path is unquoted and contains a space, yet the full path is returned while
				// the file exists; once it is deleted, the result becomes empty.
				ServiceMng.ChangeServiceImagePath(Service, program + " -k run");
				Assert.Equal(program, ServiceMng.ServiceImagePath(Service));

				File.Delete(program);
				Assert.Equal("", ServiceMng.ServiceImagePath(Service));

				ServiceMng.ChangeServiceStartMode(Service, 4);
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ServiceKey))
					Assert.Equal(4, key.GetValue("Start"));
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(ServiceKey, false);
			}
		}

		[Theory]
		[InlineData("24")]
		[InlineData("255.255.255.0")]
		public void MaskIsPrintedInTheFormGiven(string text)
		{
			// The prefix form and the dotted form are equal masks, yet each prints back as it was
			// written.
			IPMask mask = IPMask.Parse(text);
			Assert.Equal(text, mask.ToString());
			Assert.Equal(24, mask.Length);
			Assert.Equal(new IPMask(24), mask);
		}

		[Theory]
		[InlineData("255.0.255.0")]
		[InlineData("wide")]
		public void WrongMaskIsRefused(string text)
		{
			// A non-contiguous mask and a non-numeric text both throw a plain Exception with the
			// same message.
			Exception exception = Assert.Throws<Exception>(() => IPMask.Parse(text));
			Assert.Equal("Invalid mask " + text, exception.Message);
		}

		[Fact]
		public void ProgressEasesClampsAndNeverMovesBack()
		{
			ProgressBar bar = new ProgressBar();
			Progress progress = new Progress();
			progress.ProgressBar = bar;
			progress.SetCost(10);
			// With a cost of 10, step 5 gives 30 rather than 50, so the bar eases. Step 10 reaches
			// 100, and a later step 2 does not lower it.
			progress.Update(5);
			Assert.Equal(30, bar.Value);
			progress.Update(10);
			Assert.Equal(100, bar.Value);
			progress.Update(2);
			Assert.Equal(100, bar.Value);

			// When inverted, step 5 mirrors to 70 (100 minus 30), and step 2 still cannot move the
			// bar back.
			progress.Inverse = true;
			progress.Update(5);
			Assert.Equal(70, bar.Value);
			progress.Update(2);
			Assert.Equal(70, bar.Value);
		}
	}
}
