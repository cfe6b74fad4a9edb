using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using ASPNET = System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents a checkbox control.
	/// </summary>
	[ValidationPropertyAttribute("Checked")]
	public class CheckBox: ASPNET.CheckBox, ICheckBox 
	{
		#region ICheckBox: Explicit implementation of methods and properties
		
		/// <summary>
		/// Gets the elements relevant contextual information.
		/// </summary>
		/// <value>Context of this instance.</value>
		IHttpContext IControl.Context
		{
			[DebuggerHidden]
			get { return HttpContextImpl.GetCurrent(Context); }
		}

		/// <summary>
		/// Gets the page object that contains this <see cref="IControl"/> object.
		/// </summary>
		/// <value>Page object that contains the control.</value>
		IPage IControl.Page
		{
			get { return (IPage)Page; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the control is displayed.
		/// </summary>
		bool IControl.Visible
		{
			get { return Visible; }
			[DebuggerHidden]
			set { Visible = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the control is enabled.
		/// </summary>
		bool IWebControl.Enabled
		{
			get { return Enabled; }
			[DebuggerHidden]
			set { Enabled = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the check box is checked.
		/// </summary>
		bool ICheckBox.Checked
		{
			get { return Checked; }
			[DebuggerHidden]
			set	{ Checked = value; }
		}
		#endregion

		#region -- Control state management (need to be persisted on post back) --

		/// <summary>
		/// Called after the Init method.
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Force to call SaveControlState
			Page.RegisterRequiresControlState(this);
		}

		/// <summary>
		/// Fills the current control state with the previously saved state information.
		/// </summary>
		/// <param name="savedState">An System.Object that represents control state to be restored.</param>
		/// <remarks>
		/// The load control state method checks the type of assigned state information:
		/// - Pair: 'Checked Custom Value' and 'Checked Server Value'
		///	- Boolean: 'Checked Custom Value'
		/// </remarks>
		protected override void LoadControlState(object savedState)
		{
			// Null state means the control was visible and enabled, and the posted data supplies
			// the value instead.
			if (savedState == null)
				return;

			// A Pair is saved only when PersistEnabledState was set, holding Checked first and
			// Enabled second.
			Pair serverValues = savedState as Pair;
			if (serverValues != null)
			{
				base.Checked = (bool)serverValues.First;
				Enabled =(bool)serverValues.Second;
				return;
			}

			// In any other case the state is a boxed bool holding only the checked value.
			base.Checked = (bool) savedState;
		}

		/// <summary>
		/// Saves any state that was modified after the Savestate() method.
		/// </summary>
		/// <returns>Returns the server control's current state. If there is no state associated with the control, this method returns null.</returns>
		/// <remarks>
		/// The state is saved only when the control is not visible or not enabled, since the checked
		/// value is not posted back by the browser in that case.
		/// 
		/// When <see cref="PersistEnabledState"/> is set, a Pair of the checked and enabled values is saved;
		/// otherwise only the checked value is saved.
		/// 
		/// For more information see http://msdn2.microsoft.com/en-us/library/ms178191(VS.80).aspx.
		/// </remarks>
		protected override object SaveControlState()
		{
			// if not visible or not enabled, save the checked value
			// and, if required, the enabled state
			if (!Visible || !IsEnabled)
				return PersistEnabledState ? new Pair(Checked, Enabled) : (object)Checked;

			// no need to save state data
			return null;
		}
		#endregion

		#region -- Event post back handling to update the property state --
		
		/// <summary>
		/// Raises the PreRender event.
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Handle events; specified by implementing 'IPostBackDataHandler'
			Page.RegisterRequiresPostBack(this);
		}

		/// <summary>
		/// Called when event should be handle in post back processing.
		/// </summary>
		/// <param name="postDataKey">Key value that maps to control attribute value in post back collection.</param>
		/// <param name="postCollection">Post back collection of attributes.</param>
		/// <returns>Returns true, if info in the post back collection indicates that current control should raise an event.</returns>
		/// <remarks>
		/// Post data is loaded only when the control is enabled.
		/// </remarks>
		protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			// A disabled control ignores posted data and keeps the checked value restored from
			// control state.
			return IsEnabled && base.LoadPostData(postDataKey, postCollection);
		}
		#endregion

		#region -- PersistEnabledState --
		
		/// <summary>
		/// Sets a value indicating whether the state of the enabled property will be persist before the postback.
		/// </summary>
		/// <value><b>True</b> if the state is persisted otherwise <b>False</b>.</value>
		public bool PersistEnabledState
		{
			get
			{
				object value = ViewState["PersistEnabledState"];
				// False when the value was never set.
				return value == null ? false : (bool)value;
			}
			set
			{
				ViewState["PersistEnabledState"] = value;
			}
		}
		#endregion
	}
}
