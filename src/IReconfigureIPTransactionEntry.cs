namespace reconfigurator
{
	/// <summary>
	/// One step of the move to new IP addresses, which ReconfigureIPTransaction commits and, when a
	/// later step fails, rolls back.
	/// </summary>
	internal interface IReconfigureIPTransactionEntry
	{
		void Commit();
		void Rollback();
	}
}
