using EPortoCoreLib.Enums;

namespace EPortoCoreLib.Interfaces
{
	/// <summary>
	/// Chooses the address parts and builds the combined address text from them.
	/// </summary>
	public interface IAddressFormat
	{
		AddressFormatFlag AddressFormatFlags { get; set; }
		string CreateCombinedAddress(IAddress address);
	}
}
