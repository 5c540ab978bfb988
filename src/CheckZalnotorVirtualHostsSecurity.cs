/*
 * Runs a permissions check over a list of hosting entries and reports each outcome to the owning
 * SystemChecks form. Run converts DomainList into hosting entries, then for each one builds a
 * VHostsSecurity on the entry's path, hooks four callbacks and calls the check that fits the entry
 * type. The callbacks post messages and set the shared hasAnySecurityProblems flag. Run resets
 * that flag before each check and reads it afterwards, so a host's result depends on callbacks
 * raised during the check call. ReadOnly decides whether the checks get the ReadOnly flag and how
 * the messages are worded.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using psacommon;
using psaobsolete;

namespace reconfigurator
{
	[ZalnotorCheck(
		"Zalnotor Virtual Hosts Security",
		"Sets the correct security settings for Zalnotor Virtual Hosts folders."
	    )]
	internal class CheckZalnotorVirtualHostsSecurity : IZalnotorCheck
	{
		#region Fields
		/// <summary>
		/// Form that receives messages, progress and cursor changes, and is polled for Canceled
		/// between hosts.
		/// </summary>
		private SystemChecks parent;
		private ArrayList domainList;
		private PSAMySQLDatabase db;
		/// <summary>
		/// Set only by hostsSecurity_SecurityException, reset per host in Run, and read after each
		/// check call to classify that host.
		/// </summary>
		private bool hasAnySecurityProblems;
		/// <summary>
		/// When true, every check call gets CheckPermissionsFlags.ReadOnly and messages say
		/// problems were found instead of found and fixed.
		/// </summary>
		private bool readOnly = false;
		/// <summary>
		/// Entry currently being checked, exposed through HostingInfo; it is set at the top of each
		/// iteration and cleared in the finally, so it is null outside a check.
		/// </summary>
		private HostingInformation hostInfo;
		#endregion
		#region Properties
		public System.Collections.ArrayList DomainList
		{
			get
			{
				return domainList;
			}
			set
			{
				this.domainList = value;
			}
		}
		#endregion
		#region Constructors/Destructors
		public CheckZalnotorVirtualHostsSecurity(SystemChecks form)
		{
			parent = form;
		}
		#endregion
		public bool ReadOnly
		{
			get { return readOnly; }
			set { readOnly = value; }
		}
		protected HostingInformation HostingInfo
		{
			get	{ return hostInfo; }
		}
		#region IZalnotorCheck implementation
		public bool Run()
		{
			parent.Cursor = Cursors.WaitCursor;
			ArrayList hosts = SystemChecks.HostInfoList(domainList);
			int totalCount = 0;
			int securityProblemsCount = 0;
			// Captured before the loop, so the summary reports every entry even if cancelling
			// stops the loop early.
			int totalChecked = hosts.Count;
			int withoutSecurityProblemsCount = 0;
			try
			{
				// The using statement wraps the whole foreach, so one database object lives across
				// all hosts and is disposed after the loop.
				using (db = new PSAMySQLDatabase())
				foreach (HostingInformation hostInfo in hosts)
				{
					this.hostInfo = hostInfo;
					try
					{
						// Cancelling skips the remaining hosts, but the summary messages below
						// still run.
						if (parent.Canceled) break;
						// A Win32Exception from logging is swallowed so that a logging failure
						// does not skip the host.
						try
						{ Log.Result("Check domain permissions: " + hostInfo.Name); }
						catch (Win32Exception) {}
					
						try
						{
							string domainPath = hostInfo.Path;

							Log.Write(LogType.Verbose, String.Format("Checking {0}", domainPath));
							using (VHostsSecurity hostsSecurity = new VHostsSecurity(domainPath))
							{
								hasAnySecurityProblems = false;
								// The Progress handler resets the cursor to Default for each
								// directory, so the wait cursor is set again per host.
								parent.Cursor = Cursors.WaitCursor;
								hostsSecurity.Progress += new ProcessNameDelegate(hostsSecurity_Progress);
								hostsSecurity.SecurityException += new ProcessNameDelegate(hostsSecurity_SecurityException);
								hostsSecurity.Warning += new ExceptionDelegate(hostsSecurity_Warning);
								hostsSecurity.Error += new ExceptionDelegate(hostsSecurity_Error);
								parent.AddMessage(SystemChecks.MessageType.Information, String.Format("Checking {0}...", hostInfo.Name));
								// Domain entries of type vrt_hst get the full check with no parent
								// user, while other domain types get the frame-forwarding check.
								// Any other HostingType runs no check and counts as passing,
								// because the flag stays false.
								switch (hostInfo.Type)
								{
									case VHostsSecurity.HostingType.Domain:
										if (((DomainInformation)hostInfo).VrtHst)
											hostsSecurity.CheckPermissions(hostInfo.Type, hostInfo.UserName, null,
												readOnly ? VHostsSecurity.CheckPermissionsFlags.ReadOnly : 0);
										else
											hostsSecurity.CheckFrameForwardingPermissions(readOnly ? VHostsSecurity.CheckPermissionsFlags.ReadOnly : 0);
										break;
									case VHostsSecurity.HostingType.Webuser:
										hostsSecurity.CheckPermissions(hostInfo.Type, hostInfo.UserName, ((WebuserInformation)hostInfo).ParentUser,
												     readOnly ? VHostsSecurity.CheckPermissionsFlags.ReadOnly : 0);
										break;
								}
								// Example: with ReadOnly false, a host whose check raised two
								// SecurityException callbacks lands in the second branch and adds
								// one to securityProblemsCount.
								if (!hasAnySecurityProblems)
								{
									parent.AddMessage(SystemChecks.MessageType.Information, String.Format("Checking the {0} permissions passed successfully.", hostInfo.Name));
									withoutSecurityProblemsCount++;
								}
								else if (!readOnly)
								{
									parent.AddMessage(SystemChecks.MessageType.Information, String.Format("Zalnotor Reconfigurator has found and fixed permissions problems on {0}.", hostInfo.Name));
									securityProblemsCount++;
								}
								else
								{
									parent.AddMessage(SystemChecks.MessageType.Information, String.Format("Zalnotor Reconfigurator has found permissions problems on {0}.", hostInfo.Name));
									securityProblemsCount++;
								}
							}
							// Counts hosts whose check finished without throwing, whether or not
							// problems were found.
							totalCount++;
						}
						catch (Exception exception)
						{
							try
							{
								Reconfigurator.AddToLog(exception.ToString(), EventLogEntryType.Error);
							}
							catch {}
							parent.AddMessage(SystemChecks.MessageType.Exclamation, exception.Message);
							parent.AddMessage(SystemChecks.MessageType.Information, String.Format("Zalnotor Reconfigurator has found permissions problems on {0}, but was unable to fix the permissions due to the errors shown above.", hostInfo.Name));
							securityProblemsCount++;
						}
					}
					finally
					{
						this.hostInfo = null;
					}
				}
				parent.AddMessage(SystemChecks.MessageType.Information, String.Format("Total checked: {0}.", totalChecked));
				parent.AddMessage(SystemChecks.MessageType.Information, String.Format("Without security problems: {0}.", withoutSecurityProblemsCount));
				parent.AddMessage(SystemChecks.MessageType.Information, String.Format("With security problems: {0}.", securityProblemsCount));
				// True if at least one host completed or there were no hosts. For example, three
				// hosts that all throw give false, and an empty list gives true.
				return (totalCount > 0 || hosts.Count == 0);
			}
			finally
			{
				// Restores the cursor even when Run throws.
				parent.Cursor = Cursors.Default;
			}
		}
		#endregion
		#region Work with VHostsSecurity
		private CallbackResult hostsSecurity_Progress(string path, bool directory)
		{
			// Only directories update the form's progress. Application.DoEvents runs for every
			// path, so the form keeps processing messages during a long check.
			if (directory)
			{
				parent.Progress(0, path);
				parent.Cursor = Cursors.Default;
			}
			Application.DoEvents();
			return CallbackResult.Ok;
		}

		/// <summary>
		/// Marks the current host as having problems and reports the specific path.
		/// </summary>
		private CallbackResult hostsSecurity_SecurityException(string path, bool directory)
		{
			hasAnySecurityProblems = true;
			if (!readOnly)
				parent.AddMessage(SystemChecks.MessageType.Exclamation, String.Format("Zalnotor Reconfigurator has found and fixed permissions problems on {0}.", path));
			else
				parent.AddMessage(SystemChecks.MessageType.Exclamation, String.Format("Zalnotor Reconfigurator has found permissions problems on {0}.", path));
			return CallbackResult.Ok;
		}
		
		private CallbackResult hostsSecurity_Warning(string details, bool logOnly)
		{
			parent.AddMessage(SystemChecks.MessageType.Exclamation, details);
			return CallbackResult.Ok;
		}

		private CallbackResult hostsSecurity_Error(string details, bool logOnly)
		{
			parent.AddMessage(SystemChecks.MessageType.Error, details);
			return CallbackResult.Ok;
		}
		#endregion
	}
}
