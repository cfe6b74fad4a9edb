/*
 * Exposes the Web Forms radio button through IRadioButton and the interfaces it extends. Each
 * explicit member forwards to the inherited property, so code written against the interfaces reads
 * and sets the same control state.
 */
using System.Diagnostics;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using ASPNET = System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents a radio button control.
	/// </summary>
	public class RadioButton : ASPNET.RadioButton, IRadioButton
	{
		#region IRadioButton: Explicit implementation of methods and properties

		IHttpContext IControl.Context
		{
			[DebuggerHidden]
			get { return HttpContextImpl.GetCurrent(Context); }
		}

		IPage IControl.Page
		{
			// The cast throws InvalidCastException when the hosting page does not implement IPage.
			get { return (IPage)Page; }
		}

		bool IControl.Visible
		{
			get { return Visible; }
			[DebuggerHidden]
			set { Visible = value; }
		}

		bool IWebControl.Enabled
		{
			get { return Enabled; }
			[DebuggerHidden]
			set { Enabled = value; }
		}

		bool ICheckBox.Checked
		{
			get { return Checked; }
			[DebuggerHidden]
			set { Checked = value; }
		}

		string IRadioButton.GroupName
		{
			get { return GroupName; }
			set { GroupName = value; }
		}

		#endregion
	}
}
