namespace EPortoCoreLib.Interfaces
{
	/// <summary>
	/// What the add-in states read of the manager.
	/// </summary>
	public interface IAddInManager
	{
		IShoppingCart ShoppingCart { get; }
		IMailMergeFrankingObject MailMergeFranking { get; }
		bool MailMergeInProgress { get; }
	}
}
