namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	/// <summary>
	/// Serves as an identical object <see cref="IListViewColumnAdapter.GetClientDataFieldValue"/>
	/// returns for columns of type <see cref="ListViewColumnType.Link"/>.
	/// </summary>
	/// <seealso cref="IListViewColumnAdapter.GetClientDataFieldValue"/>
	/// <seealso cref="ColumnLinkInfo"/>
	public class LinkColumnClientValue
	{
		/// <summary>
		/// These fields are set only in the constructor, so a value keeps exactly what it was built
		/// with.
		/// </summary>
		private string url;
		private string displayName;
		private string warning;
		private string emptyMessage;

		/// <summary>
		/// Initializes a new instance of the <see cref="LinkColumnClientValue"/> class.
		/// </summary>
		/// <param name="url">Returned by the <see cref="Url"/> property.</param>
		/// <param name="displayName">Returned by the <see cref="DisplayName"/> property.</param>
		/// <param name="warning">Returned by the <see cref="Warning"/> property.</param>
		/// <param name="emptyMessage">Returned by the <see cref="EmptyMessage"/> property.</param>
		public LinkColumnClientValue(string url, string displayName, string warning, string emptyMessage)
		{
			// Nothing is checked here, so every field may be null; the client side has to handle a
			// missing URL, display name, warning or empty message.
			this.url = url;
			this.displayName = displayName;
			this.warning = warning;
			this.emptyMessage = emptyMessage;
		}

		/// <summary>
		/// Gets the URL.
		/// </summary>
		/// <value>The URL.</value>
		public string Url
		{
			get { return this.url; }
		}

		/// <summary>
		/// Gets the display name.
		/// </summary>
		/// <value>The display name.</value>
		public string DisplayName
		{
			get { return this.displayName; }
		}

		/// <summary>
		/// Gets the warning.
		/// </summary>
		/// <value>The warning.</value>
		/// <remarks>May be <c>null</c> or empty.</remarks>
		public string Warning
		{
			get { return this.warning; }
		}

		/// <summary>
		/// Gets the "'Name' is empty" message.
		/// </summary>
		/// <value>The "'Name' is empty" message.</value>
		/// <remarks>May be <c>null</c> or empty.</remarks>
		public string EmptyMessage
		{
			get { return this.emptyMessage; }
		}
	}
}
