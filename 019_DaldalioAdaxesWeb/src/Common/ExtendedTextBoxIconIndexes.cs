namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Provides names of image list indexes that are used
	/// for extended text box icon.
	/// </summary>
	public static class ExtendedTextBoxIconIndexes {
		/// <summary>
		/// Gets the width of the each icon in the corresponding image.
		/// </summary>
		public const int IconWidth = 19;

		/// <summary>
		/// Gets the index of the search icon in the images list.
		/// </summary>
		public const int Search = 0;

		/// <summary>
		/// Gets the index of the select date icon in the images list.
		/// </summary>
		public const int Calendar = 1;

		/// <summary>
		/// Gets the diabled image for the calendar.
		/// </summary>
		public const int DisabledCalendar = 2;
	}
}
