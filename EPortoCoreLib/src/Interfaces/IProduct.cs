namespace EPortoCoreLib.Interfaces
{
	/// <summary>
	/// A postal product as a franking needs it; the price is in cents.
	/// </summary>
	public interface IProduct
	{
		int Id { get; }
		string Name { get; }
		int Price { get; }
		bool Trackable { get; }
	}
}
