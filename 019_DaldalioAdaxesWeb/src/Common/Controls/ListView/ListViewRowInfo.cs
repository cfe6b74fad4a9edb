using System;


namespace Daldalio.Adaxes.Web.Common.Controls.ListView {
	/// <summary>
	/// Represents information about a row in a table of a multi-column list.
	/// </summary>
	public sealed class ListViewRowInfo : IListViewRowInfo {
		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewRowInfo"/> class
		/// with specified lesser column count.
		/// </summary>
		/// <param name="serializedState">
		/// The serialized state of the <see cref="ListViewRowInfo"/> object
		/// to be initialized.
		/// </param>
		/// <param name="columnInfos">
		/// Collection of <see cref="ListViewColumnInfoCollection"/> the row is created against.
		/// Can be empty or null.
		/// </param>
		/// <param name="lesserColumnCount">The lesser column count.</param>
		/// <exception cref="ArgumentException">
		/// The format of <paramref name="serializedState"/> is incorrect.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="serializedState"/> is null.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="lesserColumnCount"/> is non-negative.<br/>
		/// -or-<br/>
		/// Column count is greater than column information
		/// count in <paramref name="serializedState"/>.
		/// </exception>
		public ListViewRowInfo( string serializedState, ListViewColumnCollection columnInfos, int lesserColumnCount ) {
			// All parsing and validation of serializedState happens in the deserializer, so format
			// and range exceptions come from this call.
			this.deserializer = new ListViewRowInfoDeserializer(
				columnInfos, lesserColumnCount, serializedState );
			// Columns are taken once at construction; later changes to the deserializer's Columns
			// are not seen.
			this.columns = deserializer.Columns;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewRowInfo"/> class
		/// with specified column count.
		/// </summary>
		/// <param name="serializedState">
		/// The serialized state of the <see cref="ListViewRowInfo"/> object
		/// to be initialized.
		/// </param>
		/// <param name="columnInfos">
		/// Collection of <see cref="ListViewColumnInfoCollection"/> the row is created against.
		/// Can be empty or null.
		/// </param>
		/// <exception cref="ArgumentException">
		/// The format of <paramref name="serializedState"/> is incorrect.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="serializedState"/> is null.
		/// </exception>
		public ListViewRowInfo( string serializedState, ListViewColumnCollection columnInfos ) {
			this.deserializer = new ListViewRowInfoDeserializer(
				columnInfos, serializedState );
			this.columns = deserializer.Columns;
		}

		/// <summary>
		/// Gets the unique identifier for this row.
		/// </summary>
		public string Id {
			// Id and Alternate are read from the deserializer on each access rather than copied.
			get { return this.deserializer.Id; }
		}

		/// <summary>
		/// Gets or sets a flag that defines whether a row has
		/// alternating representation or not.
		/// </summary>
		public bool Alternate {
			get { return this.deserializer.Alternate; }
			// A change to Alternate is stored in the deserializer, the same place where Id lives.
			set { this.deserializer.Alternate = value; }
		}

		/// <summary>
		/// Gets ListViewColumn array with cells contained in this row.
		/// </summary>
		public ListViewAnyColumn[] Columns {
			get { return this.columns; }
		}

		#region Private abstractions

		/// <summary>
		/// The row keeps the deserializer for its whole life to hold the Id and Alternate state.
		/// </summary>
		private readonly ListViewRowInfoDeserializer deserializer;
		private readonly ListViewAnyColumn[] columns;

		#endregion
	}
}
