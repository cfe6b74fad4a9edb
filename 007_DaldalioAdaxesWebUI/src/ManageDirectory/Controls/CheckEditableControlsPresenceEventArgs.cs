/*
 * Carries a flag that event handlers set to report whether editable controls are present; it stays
 * false until a handler sets it.
 */
using System;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    public class CheckEditableControlsPresenceEventArgs : EventArgs
    {
        private bool containsEditableControls = false;

        public bool ContainsEditableControls
        {
            get
            {
                return this.containsEditableControls;
            }
            set
            {
                this.containsEditableControls = value;
            }
        }
    }
}
