namespace EPortoCoreLib.Interfaces
{
	/// <summary>
	/// A state of the add-in (plain document, mail merge template, merged document). Each state
	/// is built with the manager it reads.
	/// </summary>
	public interface IAddInState
	{
	}
}
