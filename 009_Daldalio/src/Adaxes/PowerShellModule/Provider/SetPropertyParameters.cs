using System.Collections;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    /// <summary>
    /// Represents the Adaxes provider's SetProperty operation parameters.
    /// </summary>
    internal class SetPropertyParameters : CommonProviderParameters
    {
        /// <summary>
        /// Gets or sets the Adaxes item properties to add values to.
        /// </summary>
        /// <value>
        /// The Adaxes item properties.
        /// </value>
        [ValidateNotNull]
        [Parameter]
        public Hashtable AddPropertyValue
        {
            get { return this.addPropertyValue; }
            set { this.addPropertyValue = value; }
        }
        private Hashtable addPropertyValue;

        /// <summary>
        /// Gets or sets the Adaxes item properties to remove values from.
        /// </summary>
        /// <value>
        /// The Adaxes item properties.
        /// </value>
        [ValidateNotNull]
        [Parameter]
        public Hashtable RemovePropertyValue
        {
            get { return this.removePropertyValue; }
            set { this.removePropertyValue = value; }
        }
        private Hashtable removePropertyValue;

        /// <summary>
        /// Gets or sets the Adaxes item properties to replace values of.
        /// </summary>
        /// <value>
        /// The Adaxes item properties.
        /// </value>
        [ValidateNotNull]
        [Parameter]
        public Hashtable ReplacePropertyValue
        {
            get { return this.replacePropertyValue; }
            set { this.replacePropertyValue = value; }
        }
        private Hashtable replacePropertyValue;
    }
}
