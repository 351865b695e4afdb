using EPortoCoreLib.Data;

namespace EPortoCoreLib.Interfaces
{
	/// <summary>
	/// One franking in progress: product, addresses and, after checkout, serial and stamp image.
	/// </summary>
	public interface IFrankingObject
	{
		IProduct Product { get; set; }
		Address Sender { get; set; }
		Address Receiver { get; set; }
		int Price { get; }
		string TrackAndTraceSerial { get; set; }
		string ImageFile { get; set; }
	}
}
