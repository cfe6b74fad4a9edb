namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Specifies mail storages selection mode.
	/// </summary>
	public enum ExchangeMailboxStorageEditorMode
	{
		/// <summary>
		/// Specifies that <see cref="IExchangeMailboxStorageEditor"/> allows only one storage selection.
		/// </summary>
		SingleSelection = 0,

		/// <summary>
		/// Specifies that <see cref="IExchangeMailboxStorageEditor"/> allows multiple storages selection.
		/// </summary>
		MultipleSelection = 1
	}
}
