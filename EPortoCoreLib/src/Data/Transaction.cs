/*
 * One recorded purchase that groups one or more Franking entries on top of the price, date and
 * notification logic of TransactionBase. The number of frankings decides the TransactionType: one
 * means Single and more than one means MailMerge. The list-view properties (ProductName, Receiver
 * and the others) only show franking data for Single transactions. Export flattens the transaction
 * into rows, one for a single franking or one per franking for a mail merge. The account name is
 * looked up lazily through ResourcesProvider.UserAccountStore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPortoCoreLib.Classes;
using EPortoCoreLib.Enums;
using EPortoCoreLib.Interfaces;

namespace EPortoCoreLib.Data
{
	public class Transaction : TransactionBase, IExportable, ITransactionListViewItem
	{
        public Franking Franking
        {
            get
            {
                // First() throws InvalidOperationException when Frankings is empty, so read this
                // only after at least one Add.
                return Frankings.First();
            }
        }

        public bool HasRefundableFrankings
        {
            get
            {
                // Refunds are offered only while CreateAt is less than 14 days old and at least
                // one franking still has RefundStatus None. For example, a transaction created 15
                // days ago returns false whatever its frankings contain.
                if (CreateAt.AddDays(14) > DateTime.Now)
                {
                    return Frankings.Any(f => f.RefundStatus == RefundStatusEnum.None);
                }
                return false;
            }
        }

        /// <summary>
        /// HasRefundableFrankings is computed and has no setter, so callers invoke this after
        /// changing a franking's RefundStatus to refresh bindings.
        /// </summary>
        public void UpdateRefundStatus()
        {
            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("HasRefundableFrankings"));
        }

        #region Properties

        bool active = true;

		public bool Active
		{
			get { return active; }
			set
			{
				active = value;
				this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Active"));
			}
		}

		public TransactionType TransactionType
		{
			get
			{
				// Derived only while the value is None, and then cached. With zero frankings it
				// stays None and is checked again on the next read. Once it has been set, adding
				// more frankings does not change it, unless None is assigned again.
				if (transactionType == TransactionType.None)
				{
					if (Frankings.Count == 1)
					{
                        transactionType = TransactionType.Single;
					}
					else if (Frankings.Count > 1)
					{
						transactionType = TransactionType.MailMerge;
					}
				}
				return transactionType;
			}
			set
			{
				transactionType = value;
			}
		}

		public System.Collections.ObjectModel.ObservableCollection<Franking> Frankings
		{
			get
			{
				// Uses the protected frankings field of TransactionBase, which the base Price
				// getter sums.
				if (frankings == null)
				{
					frankings = new System.Collections.ObjectModel.ObservableCollection<Franking>();
				}
				return frankings;
			}
		}

		public int UserAccountId { get; set; }

		public int UserId
		{
			get { return userId; }
			set { userId = value; }
		}

		public string UserAccountName
		{
            get
            {
                // Looked up from the account store on first read while empty. If no account is
                // found, it returns the current null or empty value and tries again on the next
                // read.
                if(String.IsNullOrEmpty(userAccountName))
                {
                    var userAccount = ResourcesProvider.UserAccountStore.GetUserAccount(this.UserAccountId);
                    if(userAccount != null)
                    {
                        userAccountName = userAccount.Name;
                    }
                }
                return userAccountName;
            }
            set
			{
				userAccountName = value;
				this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("UserAccountName"));
			}
		}
        public string ShopOrderId
        {
            get { return shopOrderId; }
            set
            {
                shopOrderId = value;
            }
        }
        #endregion

        #region private vars

        TransactionType transactionType;
		int userId;
	    string userAccountName;
	    string shopOrderId;

		#endregion

		#region constructor

		public Transaction() : base() { }

		#endregion

		public void Add(Franking franking)
		{
			if (franking == null)
			{
				return;
			}
			// The franking takes the transaction's CreateAt, so all entries share one timestamp.
			franking.CreateAt = this.CreateAt;
			Frankings.Add(franking);
		}

		public void Add(IFrankingObject frankingObject)
		{
			if (frankingObject == null)
			{
				return;
			}
			// The new franking is filled through Import. Unlike the other overload, it does not
			// copy CreateAt.
			Franking franking = new Franking();
			franking.Import(frankingObject);
			Frankings.Add(franking);
		}

		public void Export(ref List<string[]> exportList)
		{
			// Each franking appends its own string-array rows to the shared list.
			foreach (var franking in Frankings)
			{
				((IExportable)franking).Export(ref exportList);
			}
		}

		public void Export(ref List<Dictionary<string, string>> exportList)
		{
			// A transaction typed None (no frankings) falls into the else branch and adds no rows.
			if (this.TransactionType == TransactionType.Single)
			{
				Dictionary<string, string> trans = new Dictionary<string, string>();
				var f = Franking;

				trans.Add("Id", Id.ToString());
				trans.Add("ProductName", f.ProductName);
				trans.Add("Receiver", f.Receiver);
				trans.Add("Sender", f.Sender);
				trans.Add("CreatedAt", f.FormattedCreatedAt);
				trans.Add("Price", f.FormattedPrice);
				trans.Add("TrackAndTraceSerial", f.TrackAndTraceSerial);
				trans.Add("CountryId", f.CountryId.ToString());
				trans.Add("UserAccountName", UserAccountName);
                trans.Add("ShopOrderId", ShopOrderId ?? string.Empty);

                exportList.Add(trans);
			}
			else
			{
                // Each row's Id is the transaction id, a backslash and a 1-based counter. For
                // transaction 42 with two frankings, the Ids are "42\1" and "42\2".
                int i = 0;
                foreach(var f in Frankings)
                { 
                    Dictionary<string, string> trans = new Dictionary<string, string>();
                    trans.Add("Id", $"{Id.ToString()}\\{++i}");
                    trans.Add("ProductName", f.ProductName);
                    trans.Add("Receiver", f.Receiver);
                    trans.Add("Sender", f.Sender);
                    trans.Add("CreatedAt", f.FormattedCreatedAt);
                    trans.Add("Price", f.FormattedPrice);
                    trans.Add("TrackAndTraceSerial", f.TrackAndTraceSerial);
                    trans.Add("CountryId", f.CountryId.ToString());
                    trans.Add("UserAccountName", UserAccountName);
                    trans.Add("ShopOrderId", ShopOrderId ?? string.Empty);

                    exportList.Add(trans);
                }
			}
		}

		public string ProductName
		{
			get
			{
				// This and the following display properties return an empty string or false unless
				// the transaction is Single, so mail-merge rows show blanks.
				string returnValue = string.Empty;
				if (this.TransactionType == TransactionType.Single)
				{
					returnValue = this.Franking.ProductName;
				}
				return returnValue;
			}
		}

		public string TrackAndTraceSerial
		{
			get
			{
				string returnValue = string.Empty;
				if (this.TransactionType == TransactionType.Single)
				{
					returnValue = this.Franking.TrackAndTraceSerial;
				}
				return returnValue;
			}
		}

		public bool Trackable
		{
			get
			{
				bool returnValue = false;
				if (this.TransactionType == TransactionType.Single)
				{
					returnValue = this.Franking.Trackable;
				}
				return returnValue;
			}
		}

		public string Receiver
        {
			get
			{
				string returnValue = string.Empty;
				if (this.TransactionType == TransactionType.Single)
				{
					returnValue = this.Franking.Receiver;
				}
				return returnValue;
			}
        }
		
		public string Sender
		{
			get
			{
				string returnValue = string.Empty;
				if (this.TransactionType == TransactionType.Single)
				{
					returnValue = this.Franking.Sender;
				}
				return returnValue;
			}
		}

		public string FontFamily
		{
			get
			{
				string returnValue = string.Empty;
				if (this.TransactionType == TransactionType.Single)
				{
					returnValue = this.Franking.FontFamily;
				}
				return returnValue;
			}
		}
	}
}
