using System.Collections.Generic;
using System.IO;
using System.Linq;
using EPortoCoreLib.Data;
using EPortoCoreLib.Interfaces;

namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// The frankings waiting to be bought, and their checkout.
	/// </summary>
	public class ShoppingCart : IShoppingCart
	{
		#region Properties

		public List<IFrankingObject> Items { get; } = new List<IFrankingObject>();

		public int TotalPrice
		{
			get { return Items.Sum(item => item.Price); }
		}

		public bool Purchased { get; private set; }

		#endregion

		#region Methods

		public void Add(IFrankingObject franking)
		{
			Items.Add(franking);
		}

		/// <summary>
		/// Buys every item from the service, saves each stamp image to the frankings folder and
		/// the purchase to the journal when the account keeps one. A refused checkout buys
		/// nothing; the reason is in the service's LastError.
		/// </summary>
		public bool Checkout(UserAccount userAccount)
		{
			List<KeyValuePair<string, byte[]>> stamps;
			string orderId = ResourcesProvider.EPortoService.Checkout(userAccount, Items.Select(item => item.Product.Id).ToList(), out stamps);
			if (orderId == null)
			{
				Log.Warn("Checkout refused: " + ResourcesProvider.EPortoService.LastError);
				return false;
			}

			Transaction transaction = new Transaction { UserAccountId = userAccount.Id, UserId = userAccount.UserId, ShopOrderId = orderId };
			for (int i = 0; i < Items.Count; i++)
			{
				Items[i].TrackAndTraceSerial = stamps[i].Key;
				Items[i].ImageFile = Path.Combine(FileHelper.FrankingsFolder, stamps[i].Key + ".png");
				File.WriteAllBytes(Items[i].ImageFile, stamps[i].Value);
				transaction.Add(Items[i]);
				transaction.Frankings[i].Id = i + 1;
			}
			if (userAccount.SaveJournal)
			{
				ResourcesProvider.TransactionStore.Save(transaction);
			}
			userAccount.TransactionsOutdated = true;
			Purchased = true;
			Log.Info("Checkout done: " + orderId);
			return true;
		}

		#endregion
	}
}
