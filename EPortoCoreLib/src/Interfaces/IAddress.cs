using EPortoCoreLib.Data;

namespace EPortoCoreLib.Interfaces
{
	/// <summary>
	/// The address parts an address format combines.
	/// </summary>
	public interface IAddress
	{
		string Title { get; }
		string Name { get; }
		string Suffix { get; }
		string Company { get; }
		string Extra { get; }
		string Street { get; }
		string Street2 { get; }
		string Street3 { get; }
		string Zip { get; }
		string City { get; }
		Country Country { get; }
	}
}
