namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	/// <summary>
	/// Contains the names of properties of the parent data item that need to be fetched in order to display the value of this column.
	/// The values of these properties are returned by <see cref="LinkColumnClientValue"/>.
	/// </summary>
	public class ColumnLinkInfo
	{
		/// <summary>
		/// These four names are only stored here; the class does not check them, so any of them may
		/// be null or empty and the caller has to deal with that.
		/// </summary>
		private string linkPropertyName;
		private string displayNamePropertyName;
		private string warningPropertyName;
		private string emptyMessagePropertyName;

		/// <summary>
		/// Initializes a new instance of the <see cref="Core.ListView.Columns.ColumnLinkInfo"/> class.
		/// </summary>
		/// <param name="linkPropertyName">Name of the link property of the parent data item.</param>
		/// <param name="displayNamePropertyName">Name of the display name property of the parent data item.</param>
		/// <param name="warningPropertyName">Name of the warning property of the parent data item.</param>
		/// <param name="emptyMessagePropertyName">
		/// Name of the "Name is empty" message property of the parent data item.
		/// </param>
		public ColumnLinkInfo(
			string linkPropertyName,
			string displayNamePropertyName,
			string warningPropertyName,
			string emptyMessagePropertyName)
		{
			// The values are set once and have no setters, so an instance keeps the same names for
			// its whole life.
			this.linkPropertyName = linkPropertyName;
			this.displayNamePropertyName = displayNamePropertyName;
			this.warningPropertyName = warningPropertyName;
			this.emptyMessagePropertyName = emptyMessagePropertyName;
		}

		/// <summary>
		/// Gets the name of the link property of the parent data item.
		/// </summary>
		/// <value>The name of the link property of the parent data item.</value>
		public string LinkPropertyName
		{
			get { return this.linkPropertyName; }
		}

		/// <summary>
		/// Gets the name of the display name property of the parent data item.
		/// </summary>
		/// <value>The name of the display name property of the parent data item.</value>
		public string DisplayNamePropertyName
		{
			get { return this.displayNamePropertyName; }
		}

		/// <summary>
		/// Gets the name of the warning property of the parent data item.
		/// </summary>
		/// <value>The name of the warning property of the parent data item.</value>
		public string WarningPropertyName
		{
			get { return this.warningPropertyName; }
		}

		/// <summary>
		/// Gets the name of the "Name is empty" message property of the parent data item.
		/// </summary>
		/// <value>The name of the "Name is empty" message property of the parent data item.</value>
		public string EmptyMessagePropertyName
		{
			get { return this.emptyMessagePropertyName; }
		}
	}
}
