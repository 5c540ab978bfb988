/*
 * Runs a helper executable from the product's admin bin folder through psacommon.ExecUtils and
 * returns its output split into lines. It throws when the exit code is nonzero. The shorter
 * overloads pass null input and environment. The folder comes from PRODUCT_ROOT_D in
 * Reconfigurator.zalnotorConfigKey. The bin64 folder is used only when 64-bit is requested and the
 * OS is 64-bit.
 */
using System;
using System.Text;
using System.Collections;

namespace reconfigurator
{
	class Utility
	{
		public static string[] execUtil(string utilName, string arguments, bool b64Bit)
		{
			return execUtil(utilName, arguments, null, b64Bit);
		}

		public static string[] execUtil(string utilName, string arguments, string inputString, bool b64Bit)
		{
			return execUtil(utilName, arguments, inputString, null, b64Bit);
		}

		public static string[] execUtil(string utilName, string arguments, string inputString, Hashtable envs, bool b64Bit)
		{
			psacommon.ExecUtils.ExecResult execResult = psacommon.ExecUtils.execExtUtil(
				System.IO.Path.Combine(
					(string)Reconfigurator.zalnotorConfigKey.GetValue("PRODUCT_ROOT_D"),
					(b64Bit && Environment.Is64BitOperatingSystem ? @"admin\bin64\" : @"admin\bin\") + utilName
				),
				arguments,
				inputString,
				envs
			);

			// Splitting on both '\n' and '\r' turns CRLF output into empty entries between lines:
			// "a\r\nb" gives "a", "", "b".
			string[] lines = execResult.OutputString.Split('\n', '\r');

			if(execResult.ExitCode != 0) {
				StringBuilder sb = new StringBuilder(@"Unable to execute """ + System.IO.Path.Combine(
									   (string)Reconfigurator.zalnotorConfigKey.GetValue("PRODUCT_ROOT_D"),
									   @"admin\bin\" + utilName
									   ) + @""" " + arguments);

				// Output, if any, is appended after a colon on a new line, so the exception
				// message carries the tool's own text.
				if(execResult.OutputString != null && execResult.OutputString.Length > 0) {
					sb.Append(':');
					sb.Append(Environment.NewLine);
					sb.Append(execResult.OutputString);
				}

				throw new Exception(sb.ToString());
			}

			return lines;
		}
	}
}
