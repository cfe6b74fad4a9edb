/*
 * Exposes the Web Forms repeater through IRepeater by explicit members that forward to its
 * inherited Context, Page and Visible.
 */
using System.Diagnostics;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents a repeater control.
	/// </summary>
	public class Repeater : System.Web.UI.WebControls.Repeater, IRepeater
	{
		#region IRepeater: Explicit implementation of methods and properties

		IHttpContext IControl.Context
		{
			[DebuggerHidden]
			get { return HttpContextImpl.GetCurrent(Context); }
		}

		IPage IControl.Page
		{
			// The cast throws when the hosting page does not implement IPage.
			get { return (IPage)Page; }
		}

		bool IControl.Visible
		{
			get { return Visible; }
			[DebuggerHidden]
			set { Visible = value; }
		}

		#endregion
	}
}
