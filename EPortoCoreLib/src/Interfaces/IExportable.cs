using System.Collections.Generic;

namespace EPortoCoreLib.Interfaces
{
	/// <summary>
	/// Adds its rows to an export, one string array a row.
	/// </summary>
	public interface IExportable
	{
		void Export(ref List<string[]> exportList);
	}
}
