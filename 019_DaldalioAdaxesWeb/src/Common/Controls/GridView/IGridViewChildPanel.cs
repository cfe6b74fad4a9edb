/*
 * Base for grid child panels, with one settable visibility flag.
 */
namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public interface IGridViewChildPanel
	{
		bool Visible { get; set; }
	}
}
