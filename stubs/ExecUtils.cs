// Stand-in for psacommon.ExecUtils, the panel library that runs its command-line utilities: it runs
// them with System.Diagnostics.Process.
using System.Collections;
using System.Diagnostics;

namespace psacommon
{
	public class ExecUtils
	{
		public class ExecResult
		{
			public int ExitCode;
			public string OutputString;
		}

		public static ExecResult execExtUtil(string path, string arguments, string inputString, Hashtable envs)
		{
			ProcessStartInfo info = new ProcessStartInfo(path, arguments);
			info.UseShellExecute = false;
			info.RedirectStandardInput = inputString != null;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			if (envs != null)
				foreach (DictionaryEntry env in envs)
					info.EnvironmentVariables[(string)env.Key] = (string)env.Value;
			using (Process process = Process.Start(info))
			{
				if (inputString != null)
				{
					process.StandardInput.Write(inputString);
					process.StandardInput.Close();
				}
				ExecResult result = new ExecResult();
				result.OutputString = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
				process.WaitForExit();
				result.ExitCode = process.ExitCode;
				return result;
			}
		}
	}
}
