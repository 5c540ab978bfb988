using System.Collections;

namespace reconfigurator
{
	/// <summary>
	/// Commits its entries in order. When one throws, the entries already committed are rolled back
	/// in reverse order and the exception goes on to the caller.
	/// </summary>
	internal class ReconfigureIPTransaction
	{
		#region Fields
		private ArrayList entries = new ArrayList();
		#endregion
		public void Add(IReconfigureIPTransactionEntry entry)
		{
			entries.Add(entry);
		}

		/// <summary>
		/// Moves progress one step for each entry committed.
		/// </summary>
		public void Commit(Progress progress)
		{
			progress.Clear();
			progress.SetCost(entries.Count);
			int committed = 0;
			try
			{
				for (; committed < entries.Count; committed++)
				{
					((IReconfigureIPTransactionEntry)entries[committed]).Commit();
					progress.Update();
				}
			}
			catch
			{
				for (int i = committed - 1; i >= 0; i--)
					((IReconfigureIPTransactionEntry)entries[i]).Rollback();
				throw;
			}
		}
	}
}
