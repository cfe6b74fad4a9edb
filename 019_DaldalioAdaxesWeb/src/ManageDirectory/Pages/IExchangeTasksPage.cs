namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	/// <summary>
	/// Interface of the page implementing the pair of Exchange tasks for user account and group objects.
	/// </summary>
	public interface IExchangeTasksPage : IMultipleDirectoryObjectPage
	{
		/// <summary>
		/// Opens the Create Mailbox dialog for the directory object.
		/// </summary>
		void LoadCreateMailboxControl();

		/// <summary>
		/// Opens the Mail Enable dialog for the directory object.
		/// </summary>
		void LoadMailEnableControl();

		/// <summary>
		/// Opens the Group Mail Enable dialog for the directory object.
		/// </summary>
		void LoadGroupMailEnableControl();
	}
}
