namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Enumerates all possible types of xml-based grid rows. See usage in 
	/// <see cref="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DetailsList.DetailsListRowRenderHandler"/>
	/// and in client-side script.
	/// </summary>
	public enum GridRowType
	{
		/// <summary>
		/// Indicates stub or main header row.
		/// </summary>
		HeaderRow,

		/// <summary>
		/// Indicates usual data-filled row.
		/// </summary>
		DataRow,

		/// <summary>
		/// Indicates a row with control buttons to move within page bounds.
		/// Also called page bar or navigation bar.
		/// </summary>
		PageBarRow
	}
}
