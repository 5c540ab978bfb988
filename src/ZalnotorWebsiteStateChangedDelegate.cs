namespace reconfigurator
{
	/// <summary>
	/// Tells of the panel website being stopped (state false) or started (state true).
	/// </summary>
	public delegate void ZalnotorWebsiteStateChangedDelegate(string message, bool state);
}
