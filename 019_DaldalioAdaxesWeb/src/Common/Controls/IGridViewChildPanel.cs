namespace Daldalio.Adaxes.Web.Common.Controls
{
    /// <summary>
    /// Represents panel that is nested into <see cref="IGridView"/>.
    /// </summary>
	public interface IGridViewChildPanel
	{
        /// <summary>
        /// Gets or sets the value that indicates if the panel is present on the view.
        /// </summary>
		bool Visible { get; set; }
	}
}
