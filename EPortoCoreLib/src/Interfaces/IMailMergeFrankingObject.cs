using System.Collections.Generic;
using EPortoCoreLib.Enums;

namespace EPortoCoreLib.Interfaces
{
	/// <summary>
	/// The frankings of a mail merge, one per data source address.
	/// </summary>
	public interface IMailMergeFrankingObject
	{
		IProduct Product { get; set; }
		List<IFrankingObject> Frankings { get; }
		DataSourceType DataSourceOrigin { get; set; }
		IAddressFormat AddressFormat { get; set; }
		void AssignAddressFormatToFrankings(IAddressFormat addressFormat);
	}
}
