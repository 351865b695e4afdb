using System.Collections.Generic;
using EPortoCoreLib.Enums;
using EPortoCoreLib.Interfaces;

namespace EPortoCoreLib.Data
{
	/// <summary>
	/// One bought or pending stamp of a transaction, as the journal keeps it.
	/// </summary>
	public class Franking : TransactionBase, IExportable
	{
		#region Properties

		public string ProductName { get; set; }

		public string Receiver { get; set; }

		public string Sender { get; set; }

		public string TrackAndTraceSerial { get; set; }

		public int CountryId { get; set; }

		public bool Trackable { get; set; }

		public string FontFamily { get; set; }

		public RefundStatusEnum RefundStatus { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Takes product, price, addresses and serial of a franking in progress.
		/// </summary>
		public void Import(IFrankingObject frankingObject)
		{
			ProductName = frankingObject.Product.Name;
			Trackable = frankingObject.Product.Trackable;
			Price = frankingObject.Price;
			Receiver = frankingObject.Receiver?.AddressCombined;
			Sender = frankingObject.Sender?.AddressCombined;
			CountryId = frankingObject.Receiver?.Country.Id ?? 1;
			TrackAndTraceSerial = frankingObject.TrackAndTraceSerial;
		}

		public void Export(ref List<string[]> exportList)
		{
			exportList.Add(new[] { Id.ToString(), FormattedCreatedAt, ProductName, Receiver, Sender, FormattedPrice, TrackAndTraceSerial });
		}

		#endregion
	}
}
