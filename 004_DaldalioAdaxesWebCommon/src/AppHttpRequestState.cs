/*
 * Adds a typed ActiveConfiguration entry to the per-request item store inherited from
 * HttpRequestState.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Http;

namespace Daldalio.Adaxes.Web.Common
{
    /// <inheritdoc />
    public class AppHttpRequestState : HttpRequestState
    {
        /// <summary>
        /// Item key shared by the getter and the setter; internal, so other code in the assembly
        /// reaches the same entry.
        /// </summary>
        internal const string ActiveConfigurationKey = "ActiveConfiguration";

        /// <summary>
        /// Active configuration.
        /// </summary>
        public WebInterfaceConfigurationBase ActiveConfiguration
        {
            get => this.GetItemValue<WebInterfaceConfigurationBase>(ActiveConfigurationKey);
            set => this.SetItemValue(ActiveConfigurationKey, value);
        }
    }
}
