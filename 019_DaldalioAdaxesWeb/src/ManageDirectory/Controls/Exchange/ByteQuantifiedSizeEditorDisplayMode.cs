namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Contains possible variants for ByteQuantifiedSizeEditor display mode.
	/// </summary>
	public enum ByteQuantifiedSizeEditorDisplayMode
	{
		/// <summary>
		/// Indicates that the value should be displayed in kbytes units.
		/// </summary>
		KBytes = 0,

		/// <summary>
		/// Indicates that the value should be displayed in Gbytes units.
		/// </summary>
		GBytes = 1
	}
}
