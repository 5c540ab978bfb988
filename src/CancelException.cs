using System;


namespace reconfigurator
{
	/// <summary>
	/// Class CancelException inherited from System.Exception.
	/// </summary>
	class CancelException : Exception
	{
	}
}
