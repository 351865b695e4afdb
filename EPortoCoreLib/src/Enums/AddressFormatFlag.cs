using System;

namespace EPortoCoreLib.Enums
{
	/// <summary>
	/// The address parts that an AddressFormat puts into the combined address. UndefinedInstance
	/// means no part is chosen yet; Customized marks a combined text the user wrote by hand.
	/// </summary>
	[Flags]
	public enum AddressFormatFlag
	{
		UndefinedInstance = 0,
		Title = 1,
		Name = 2,
		Suffix = 4,
		Company = 8,
		Extra = 16,
		Street = 32,
		Street2 = 64,
		Street3 = 128,
		Zip = 256,
		City = 512,
		Country = 1024,
		Customized = 2048
	}
}
