using System.Collections.Generic;
using System.Linq;
using EPortoCoreLib.Data;

namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// The user accounts, kept in accounts.xml in the add-in's folder. A password is written only
	/// for an account with SaveCredentials set.
	/// </summary>
	public class UserAccountStore
	{
		private const string FileName = "accounts.xml";

		/// <summary>
		/// The account marked as default, else the first one; null while there is none.
		/// </summary>
		public UserAccount DefaultUserAccount
		{
			get
			{
				List<UserAccount> accounts = FileHelper.LoadXml<List<UserAccount>>(FileName);
				return accounts.FirstOrDefault(a => a.IsDefault) ?? accounts.FirstOrDefault();
			}
		}

		public UserAccount GetUserAccount(int id)
		{
			return FileHelper.LoadXml<List<UserAccount>>(FileName).FirstOrDefault(a => a.Id == id);
		}

		/// <summary>
		/// A new account (Id 0) gets the next id.
		/// </summary>
		public void Save(UserAccount userAccount)
		{
			List<UserAccount> accounts = FileHelper.LoadXml<List<UserAccount>>(FileName);
			if (userAccount.Id == 0)
			{
				userAccount.Id = accounts.Count == 0 ? 1 : accounts.Max(a => a.Id) + 1;
			}
			accounts.RemoveAll(a => a.Id == userAccount.Id);
			accounts.Add(userAccount);
			FileHelper.SaveXml(FileName, accounts);
			Log.Info("User account saved: " + userAccount.Id);
		}
	}
}
