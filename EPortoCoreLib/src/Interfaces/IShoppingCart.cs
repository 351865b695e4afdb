using System.Collections.Generic;
using EPortoCoreLib.Data;

namespace EPortoCoreLib.Interfaces
{
	/// <summary>
	/// The frankings waiting to be bought.
	/// </summary>
	public interface IShoppingCart
	{
		List<IFrankingObject> Items { get; }
		int TotalPrice { get; }
		bool Purchased { get; }
		void Add(IFrankingObject franking);
		bool Checkout(UserAccount userAccount);
	}
}
