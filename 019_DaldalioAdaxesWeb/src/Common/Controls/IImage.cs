/*
 * Image control mirroring the ASP.NET Image properties: URL, alternate text, long-description URL,
 * alignment, and whether an empty alternate text is generated.
 */
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IImage

	public interface IImage : IWebControl
	{
		string ImageUrl { get; set; }
		string AlternateText { get; set; }
		string DescriptionUrl { get; set; }
		ImageAlign ImageAlign { get; set; }
		bool GenerateEmptyAlternateText { get; set; }
	}

	#endregion
}
