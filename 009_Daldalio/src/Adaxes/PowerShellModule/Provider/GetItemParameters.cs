/*
 * Declares the dynamic Properties parameter, also accepted as Property, which names the attributes
 * to load. PowerShell rejects a null value for it.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    internal class GetItemParameters : CommonProviderParameters
    {
        private string[] properties;

        [Parameter]
        [Alias("Property")]
        [ValidateNotNull]
        public string[] Properties
        {
            get { return this.properties; }
            set { this.properties = value; }
        }
    }
}
