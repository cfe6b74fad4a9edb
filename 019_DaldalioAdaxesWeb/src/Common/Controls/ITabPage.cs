/*
 * Panel used as a tab page, with a title and a description.
 */
using System.Web;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region ITabPage

	public interface ITabPage : IPanel
	{
		string Title { get; set; }
		string Description { get; set; }
	}

	#endregion
}
