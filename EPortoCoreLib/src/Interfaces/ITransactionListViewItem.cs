namespace EPortoCoreLib.Interfaces
{
	/// <summary>
	/// The columns the journal shows for a transaction.
	/// </summary>
	public interface ITransactionListViewItem
	{
		int Id { get; }
		string FormattedCreatedAt { get; }
		string ProductName { get; }
		string Receiver { get; }
		string FormattedPrice { get; }
		string TrackAndTraceSerial { get; }
		string UserAccountName { get; }
	}
}
