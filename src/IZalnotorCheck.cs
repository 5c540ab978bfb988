namespace reconfigurator
{
	/// <summary>
	/// A check that the tool runs on the server; Run returns false when it could do nothing.
	/// </summary>
	internal interface IZalnotorCheck
	{
		bool Run();
	}
}
