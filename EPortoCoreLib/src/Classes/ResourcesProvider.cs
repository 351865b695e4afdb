namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// The one instance of each store and of the service client.
	/// </summary>
	public static class ResourcesProvider
	{
		public static MessageStore MessageStore { get; } = new MessageStore();

		public static UserAccountStore UserAccountStore { get; } = new UserAccountStore();

		public static TransactionStore TransactionStore { get; } = new TransactionStore();

		public static ProductStore ProductStore { get; } = new ProductStore();

		public static EPortoService EPortoService { get; } = new EPortoService();
	}
}
