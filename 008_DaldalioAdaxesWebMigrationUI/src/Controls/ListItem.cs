namespace Daldalio.Adaxes.Web.Migration.UI.Controls
{
	/// <summary>
	/// Generic list item that can be used in combo boxes and similar list controls.
	/// </summary>
	/// <typeparam name="T">item ID type</typeparam>
	public class ListItem<T>
	{
		/// <summary>
		/// Initializes a new instance of the ListItem class using the default constructor for the ID.
		/// </summary>
		public ListItem()
		{
			T id = default(T);
			this.Id = id;
			id = this.Id;
			this.Text = id == null ? null : id.ToString();
		}

		/// <summary>
		/// Initializes a new instance of the ListItem class with an ID and Text
		/// </summary>
		/// <param name="id">the value of the Id to use for the new instance</param>
		/// <param name="text">the text to be displayed by the list item.</param>
		public ListItem(T id, string text)
		{
			// Text may be null; ToString then shows the ID instead.
			this.Id = id;
			this.Text = text;
		}

		/// <summary>
		/// Returns the Text or ID as string for this item.
		/// </summary>
		/// <returns>The Text, or if that is null, the string representation of the ID.</returns>
		public override string ToString()
		{
			// A null Text falls back to the ID's own string, so an item built from an ID alone
			// still has a label.
			return this.Text ?? (this.Id == null ? string.Empty : this.Id.ToString());
		}

		// Public props

		/// <summary>
		/// The Text for the item.
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// The ID
		/// </summary>
		public T Id { get; set; }
	}
}
