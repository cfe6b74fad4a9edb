/*
 * Panel that collects icon entries, either as links with a URL or as labels without one. Each icon
 * is given by an image URL or by index, width and CSS class, and the panel also holds an
 * EmptyMessage string.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IIconLinkList

	public interface IIconLinkList : IPanel
	{
		void AddIconLink(string text, string linkToolTip, string linkUrl,
			string iconUrl);
		void AddIconLink(string text, string linkToolTip, string linkUrl,
			int iconIndex, int iconWidth, string iconCssClass);
		void AddIconLabel(string text, string linkToolTip, string iconUrl);
		void AddIconLabel(string text, string linkToolTip,
			int iconIndex, int iconWidth, string iconCssClass);

		string EmptyMessage { get; set; }
	}

	#endregion
}
