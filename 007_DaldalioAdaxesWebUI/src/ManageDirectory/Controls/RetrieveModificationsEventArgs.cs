using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// Event argument for the <see cref="PropertyEditor.RetrieveModificationsHandler"/>
    /// delegate.
    /// </summary>
    public class RetrieveModificationsEventArgs : EventArgs
    {
        /// <summary>
        /// The list is created once and handed out by reference, so event handlers add their
        /// modifications straight into it.
        /// </summary>
        private readonly List<PropertyModification> modifications;

        /// <summary>
        /// Initializes a new instance of the <see cref="RetrieveModificationsEventArgs"/> class.
        /// </summary>
        public RetrieveModificationsEventArgs()
        {
            this.modifications = new List<PropertyModification>();
        }

        /// <summary>
        /// Gets the list of all changes made.
        /// </summary>
        public IList<PropertyModification> Modifications
        {
            get
            {
                return modifications;
            }
        }
    }
}
