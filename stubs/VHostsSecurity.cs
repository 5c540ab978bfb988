// Stand-in for psaobsolete.VHostsSecurity, the panel library that checks the ACLs of a hosted
// folder: this one checks Unix modes instead. An entry that others may write to is a security
// problem; unless the check is read-only, that write bit is taken away.
using System;
using System.IO;
using Mono.Unix;

namespace psaobsolete
{
	public delegate CallbackResult ProcessNameDelegate(string path, bool directory);

	public delegate CallbackResult ExceptionDelegate(string details, bool logOnly);

	public class VHostsSecurity : IDisposable
	{
		public enum HostingType { Domain, Webuser }

		[Flags]
		public enum CheckPermissionsFlags { ReadOnly = 1 }

		public event ProcessNameDelegate Progress;
		public event ProcessNameDelegate SecurityException;
		public event ExceptionDelegate Warning;
		public event ExceptionDelegate Error;

		private string path;

		public VHostsSecurity(string path)
		{
			this.path = path;
		}

		public void CheckPermissions(HostingType type, string userName, string parentUser, CheckPermissionsFlags flags)
		{
			Check(flags);
		}

		public void CheckFrameForwardingPermissions(CheckPermissionsFlags flags)
		{
			Check(flags);
		}

		public void Dispose()
		{
		}

		private void Check(CheckPermissionsFlags flags)
		{
			UnixDirectoryInfo folder = new UnixDirectoryInfo(path);
			if (!folder.Exists)
				throw new DirectoryNotFoundException("Folder not found: " + path);
			Walk(folder, (flags & CheckPermissionsFlags.ReadOnly) != 0);
		}

		private void Walk(UnixFileSystemInfo entry, bool readOnly)
		{
			bool directory = entry.IsDirectory;
			Progress(entry.FullName, directory);
			if ((entry.FileAccessPermissions & FileAccessPermissions.OtherWrite) != 0)
			{
				SecurityException(entry.FullName, directory);
				if (!readOnly)
				{
					try
					{
						entry.FileAccessPermissions &= ~FileAccessPermissions.OtherWrite;
					}
					catch (UnixIOException exception)
					{
						Error(entry.FullName + ": " + exception.Message, false);
					}
				}
			}
			if (!directory)
				return;
			foreach (UnixFileSystemInfo child in ((UnixDirectoryInfo)entry).GetFileSystemEntries())
			{
				if (child.IsSymbolicLink)
					Warning("Skipped the symbolic link " + child.FullName, true);
				else
					Walk(child, readOnly);
			}
		}
	}
}
