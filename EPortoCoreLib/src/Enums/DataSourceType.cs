namespace EPortoCoreLib.Enums
{
	/// <summary>
	/// Where the addresses of a mail merge come from, told by the data source's file kind.
	/// </summary>
	public enum DataSourceType
	{
		Excel,
		Access,
		Text,
		Word,
		Other
	}
}
