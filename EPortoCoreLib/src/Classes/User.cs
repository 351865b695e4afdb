using System;
using EPortoCoreLib.Data;
using Microsoft.Win32;

namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// The Windows user of the add-in: the active account and the settings, which are kept as
	/// values of the registry key that the COM registration writes.
	/// </summary>
	public class User
	{
		#region Properties

		public const string RegistryKeyPath = @"Software\Sample Carrier Ltd\EPorto";

		public static User Instance
		{
			get { return instance ?? (instance = new User()); }
		}

		/// <summary>
		/// The default account of the store, else a new one; never null once read.
		/// </summary>
		public UserAccount ActiveUserAccount
		{
			get
			{
				if (activeUserAccount == null)
				{
					activeUserAccount = ResourcesProvider.UserAccountStore.DefaultUserAccount ?? new UserAccount();
				}
				return activeUserAccount;
			}
			set { activeUserAccount = value; }
		}

		public bool UpdatePpl { get; set; }

		public bool UpdateApp { get; set; }

		public string ServiceUrl { get; set; }

		#endregion

		#region private vars

		private static User instance;
		private UserAccount activeUserAccount;

		#endregion

		#region Constructor

		private User()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath))
			{
				UpdatePpl = Convert.ToBoolean(key?.GetValue("UpdatePpl") ?? true);
				UpdateApp = Convert.ToBoolean(key?.GetValue("UpdateApp") ?? true);
				ServiceUrl = (string)key?.GetValue("ServiceUrl") ?? "https://eporto.sample-carrier.example/";
			}
		}

		#endregion

		#region Methods

		public void Save()
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKeyPath))
			{
				key.SetValue("UpdatePpl", UpdatePpl.ToString());
				key.SetValue("UpdateApp", UpdateApp.ToString());
				key.SetValue("ServiceUrl", ServiceUrl);
			}
			Log.Info("User settings saved.");
		}

		#endregion
	}
}
