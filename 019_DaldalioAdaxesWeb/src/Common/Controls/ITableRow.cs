namespace Daldalio.Adaxes.Web.Common.Controls
{
	/// <summary>
	/// Table row (an HTML tr element) that a presenter shows or hides.
	/// </summary>
	public interface ITableRow : IControl
	{
	}
}
