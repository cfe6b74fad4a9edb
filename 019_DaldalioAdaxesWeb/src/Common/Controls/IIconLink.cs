/*
 * Panel pairing link text and URL with an icon given by URL, CSS class, width or a nullable index.
 */
using System.Web.UI;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IIconLink

	public interface IIconLink : IPanel
	{
		int? IconIndex { get; set; }
		int IconWidth { get; set; }
		string IconCssClass { get; set; }
		string IconUrl { get; set; }
		string Text { get; set; }
		string LinkUrl { get; set; }
	}

	#endregion
}
