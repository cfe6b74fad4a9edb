/*
 * Event data carrying one settable flag, ContainsEditableControls, which handlers read or set; it
 * starts false.
 */
using System;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	public class CheckEditableControlsPresenceEventArgs : EventArgs
	{
		#region Variables
		private bool containsEditableControls;
		#endregion Variables

		#region Public Properties
		public bool ContainsEditableControls
		{
			get
			{
				return containsEditableControls;
			}
			set
			{
				containsEditableControls = value;
			}
		}
		#endregion
	}
}
