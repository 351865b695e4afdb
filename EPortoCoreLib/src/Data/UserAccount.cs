/*
 * Represents one user account. It holds the login data inside a Credentials object, the wallet
 * balance, authentication flags and tokens, and the account's transactions. Properties marked
 * XmlIgnore hold session data and are left out of XML serialization. The password is written only
 * when SaveCredentials is set. Transactions are loaded from ResourcesProvider.TransactionStore on
 * first access or after TransactionsOutdated is set, and Save passes the whole account to the user
 * account store.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using EPortoCoreLib.Classes;
using EPortoCoreLib.Enums;

namespace EPortoCoreLib.Data
{
	public class UserAccount : INotifyPropertyChanged
	{
		#region public Members

		/// <summary>
		/// Helper bool value to decide wether transactions must be loaded from database or can be used cache instead.
		/// </summary>
		public bool TransactionsOutdated { get; set; }

		#endregion

		#region properties

		/// <summary>
		/// Name and Password are views onto Credentials, which is created on first access, so they
		/// never see a null Credentials.
		/// </summary>
		public string Name
		{
			get
			{
				return Credentials.Username;
			}
			set
			{
				Credentials.Username = value;
			}
		}

		public string Password
		{
			get
			{
				return Credentials.Password.SecureStringToString();
			}
			set
			{
				// Converts the plain string with StringToSecureString before storing it. Reading
				// converts back with SecureStringToString.
				Credentials.Password = value.StringToSecureString();
			}
		}

		public bool IsDefault { get; set; }

		public int Id { get; set; }
        
		public int UserId { get; set; }

		public bool TermsAndConditionsConfirmed { get; set; }

        public bool SaveCredentials { get; set; }
        
		public bool SaveJournal { get; set; } = true;
        
        /// <summary>
        /// Not serialized. The value -1, which is also the initial one, marks a balance that is not
        /// yet known.
        /// </summary>
        [XmlIgnore]
        public int Wallet
        {
            get { return wallet; }
            set
            {
                wallet = value;
				formattedWallet = string.Empty;
                OnPropertyChanged(new PropertyChangedEventArgs("Wallet"));
                OnPropertyChanged(new PropertyChangedEventArgs("FormattedWallet"));
            }
        }

        public string FormattedWallet
        {
            get {
                // Shows "-,-" while the wallet is -1. Any other value is divided by 100 and shown
                // with two decimals and "€", so 1250 shows as 12.50 or 12,50 €.
                if(wallet == -1)
                {
                    return "-,-";
                }
				return $"{Wallet / (decimal)100:0.00} €";
			}
        }

        [XmlIgnore]
        public bool AuthenticatedApp
        {
            get
            {
                return authenticatedApp;
            }
            set
            {
                authenticatedApp = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("AuthenticatedApp"));
            }
        }

        [XmlIgnore]
        public bool AuthenticatedRefund
        {
            get
            {
                return authenticatedRefund;
            }
            set
            {
                authenticatedRefund = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("AuthenticatedRefund"));
            }
        }

        [XmlIgnore]
        public Credentials Credentials
		{
			get { return credentials ?? (credentials=new Credentials()); }
			set { credentials = value; }
		}

        [XmlIgnore]
        public string UserTokenApp { get; set; }
        [XmlIgnore]
        public string UserTokenAppRefund { get; set; }
		[XmlIgnore]
		public DateTime CreationTimeRefundToken { get; private set; }
		
		[XmlIgnore]
		public List<Transaction> Transactions
		{
			get
			{
				// An account with Id 0 has no stored transactions, so null is returned and callers
				// must check for it.
				if (Id == 0)
				{
					return null;
				}
				
				// Loads from the store when nothing is cached yet or when TransactionsOutdated is
				// set, then clears the flag so later reads use the cache.
				if (transactions == null || TransactionsOutdated)
				{
					this.LoadTransactions();
					TransactionsOutdated = false;
				}
				return transactions;
			}
		}

		#endregion properties

		#region private vars

		private Credentials credentials;
		private List<Transaction> transactions;
	    bool authenticatedRefund;
        bool authenticatedApp;

        int wallet = -1;
        string formattedWallet = string.Empty;

        #endregion

        public UserAccount()
		{

		}

		/// <summary>
		/// The account store writes the password only when SaveCredentials is set.
		/// </summary>
		public bool ShouldSerializePassword()
		{
			return SaveCredentials;
		}

		public void Save()
		{
			ResourcesProvider.UserAccountStore.Save(this);
		}

		public void LoadTransactions()
		{
			// Each loaded transaction gets this account's username, so it never has to look the
			// name up itself.
			transactions = ResourcesProvider.TransactionStore.GetTransactionsByUserAccountId(Id);
			transactions.ForEach(x => x.UserAccountName = Credentials.Username);
		}

        #region event handling

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        #endregion

    }
}
