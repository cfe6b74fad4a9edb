/*
 * Title control for a home action, with an optional step number.
 */
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Home.Controls
{
	#region IHomeActionTitleControl

	public interface IHomeActionTitleControl : IWebControl
	{
		string Title { get; set; }
		int? StepNumber { get; set; }
	}

	#endregion
}
