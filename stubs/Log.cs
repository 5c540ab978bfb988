// Stand-in for the panel library's log and callback types: the log goes to System.Diagnostics.Trace.
using System.Diagnostics;

namespace psaobsolete
{
	public enum CallbackResult { Ok }

	public enum LogType { Verbose }

	public static class Log
	{
		public static void Result(string message)
		{
			Trace.WriteLine(message);
		}

		public static void Write(LogType type, string message)
		{
			Trace.WriteLine(type + ": " + message);
		}
	}
}
