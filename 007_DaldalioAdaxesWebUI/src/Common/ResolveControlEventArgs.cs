using System;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common
{
    /// <summary>
    /// Provide data for the <see cref="ControlResolver.ResolveControl"/> event.
    /// </summary>
    public class ResolveControlEventArgs : EventArgs
    {
        /// <summary>
        /// Control starts as null. A handler sets it once it has found the control for ControlID.
        /// </summary>
        private string controlID;
        private Control control;

        /// <summary> Constructor. </summary>
        /// <param name="controlId">Control identifier.</param>
        public ResolveControlEventArgs(string controlId)
        {
            controlID = controlId;
        }
        /// <summary> Control identifier. </summary>
        public string ControlID
        {
            get { return controlID; }
        }
        /// <summary> Control </summary>
        public Control Control
        {
            get { return control; }
            set { control = value; }
        }
    }
}
