using System.Collections.Generic;
using System.Linq;
using EPortoCoreLib.Data;

namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// The journal of bought frankings, kept in journal.xml in the add-in's folder.
	/// </summary>
	public class TransactionStore
	{
		private const string FileName = "journal.xml";

		public List<Transaction> GetTransactionsByUserAccountId(int userAccountId)
		{
			return FileHelper.LoadXml<List<Transaction>>(FileName).Where(t => t.UserAccountId == userAccountId).ToList();
		}

		/// <summary>
		/// A new transaction (Id 0) gets the next id.
		/// </summary>
		public void Save(Transaction transaction)
		{
			List<Transaction> transactions = FileHelper.LoadXml<List<Transaction>>(FileName);
			if (transaction.Id == 0)
			{
				transaction.Id = transactions.Count == 0 ? 1 : transactions.Max(t => t.Id) + 1;
			}
			transactions.RemoveAll(t => t.Id == transaction.Id);
			transactions.Add(transaction);
			FileHelper.SaveXml(FileName, transactions);
			Log.Info("Transaction saved: " + transaction.Id);
		}
	}
}
