namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Provides names of image list indexes that are used
	/// for common backend operation icons.
	/// </summary>
	public static class StandardOperationIconIndexes {
		/// <summary>
		/// Gets the index of the add to basket icon in the images list.
		/// </summary>
		public const int AddToBasketIconIndex = 0;

		/// <summary>
		/// Gets the index of the delete icon in the images list.
		/// </summary>
		public const int DeleteIconIndex = 1;

		/// <summary>
		/// Gets the index of the export to XML icon in the images list.
		/// </summary>
		public const int ExportIconIndex = 2;

		/// <summary>
		/// Gets the index of the default home action icon in the images list.
		/// </summary>
		public const int DefaultHomeActionIconIndex = 3;

		/// <summary>
		/// Gets the index of the invalid home action icon in the images list.
		/// </summary>
		public const int InvalidHomeActionIconIndex = 4;

		/// <summary>
		/// Gets the index of the external link icon in the images list.
		/// </summary>
		public const int ExternalLinkIconIndex = 5;

		/// <summary>
		/// Gets the index of the send mail icon in the images list.
		/// </summary>
		public const int SendMailIconIndex = 6;

		/// <summary>
		/// Gets the index of the printer icon in the images list.
		/// </summary>
		public const int PrintIconIndex = 7;

		/// <summary>
		/// Gets the index of the edit icon in the images list.
		/// </summary>
		public const int EditIconIndex = 8;
	}
}
