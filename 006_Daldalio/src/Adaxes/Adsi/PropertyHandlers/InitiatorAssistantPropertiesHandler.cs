/*
 * Configures the initiator DN handler for the assistant. GetReferencedObjectDNProperty returns
 * "assistant", and the map pairs each adm-InitiatorAssistant* name with a directory property name,
 * such as Email with "mail" and FullName with "cn".
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    internal class InitiatorAssistantPropertiesHandler : InitiatorDNPropertyCustomPropertiesHandler
    {
        internal override string GetReferencedObjectDNProperty()
        {
            return "assistant";
        }

        /// <summary>
        /// Keys are compared with OrdinalIgnoreCase, so a lookup of adm-initiatorassistantemail
        /// also yields "mail".
        /// </summary>
        private static readonly Dictionary<string, string> map =
            new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
            {
                { "adm-InitiatorAssistantDN", "distinguishedName" },
                { "adm-InitiatorAssistantEmail", "mail" },
                { "adm-InitiatorAssistantFirstName", "givenName" },
                { "adm-InitiatorAssistantLastName", "sn" },
                { "adm-InitiatorAssistantFullName", "cn" },
                { "adm-InitiatorAssistantUserName", "userPrincipalName" },
                { "adm-InitiatorAssistantMobile", "#mobilePlaceholder" },
                { "adm-InitiatorAssistantPhone", "telephoneNumber" },
                { "adm-InitiatorAssistantDisplayName", "displayName" },
                { "adm-InitiatorAssistantParentDN", "adm-ParentDN" },
            };

        protected override Dictionary<string, string> GetPropertyMap()
        {
            return map;
        }
    }
}
