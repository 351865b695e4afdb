namespace EPortoCoreLib.Enums
{
	/// <summary>
	/// Kind of a purchase: one franking, or one franking per mail merge record.
	/// </summary>
	public enum TransactionType
	{
		None,
		Single,
		MailMerge
	}
}
