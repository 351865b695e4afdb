namespace EPortoCoreLib.Interfaces
{
	/// <summary>
	/// The add-in's current state, the franking in progress and the shopping cart.
	/// </summary>
	public interface IAddInContext
	{
		IAddInState State { get; set; }
		IFrankingObject Franking { get; set; }
		IMailMergeFrankingObject MailMergeFranking { get; set; }
		IShoppingCart ShoppingCart { get; set; }
	}
}
