using EPortoCoreLib.Data;
using EPortoCoreLib.Interfaces;

namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// One franking in progress: product, sender and receiver; after checkout its serial and the
	/// stamp image file.
	/// </summary>
	public class FrankingObject : IFrankingObject
	{
		public IProduct Product { get; set; }

		public Address Sender { get; set; }

		public Address Receiver { get; set; }

		/// <summary>
		/// The product's price in cents, 0 while no product is chosen.
		/// </summary>
		public int Price
		{
			get { return Product?.Price ?? 0; }
		}

		public string TrackAndTraceSerial { get; set; }

		public string ImageFile { get; set; }
	}
}
