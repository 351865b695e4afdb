using System;

namespace EPortoCoreLib.Data
{
	/// <summary>
	/// An extra service a product offers, such as registered mail.
	/// </summary>
	[Serializable]
	public class ExtraService
	{
		public string Name { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}
}
