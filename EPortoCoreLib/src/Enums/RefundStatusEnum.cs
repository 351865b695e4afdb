namespace EPortoCoreLib.Enums
{
	/// <summary>
	/// Refund state of a franking; None means no refund was asked for.
	/// </summary>
	public enum RefundStatusEnum
	{
		None
	}
}
