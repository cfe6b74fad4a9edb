/*
 * Configures the initiator DN handler for the manager. GetReferencedObjectDNProperty returns
 * "manager", and the map pairs each adm-InitiatorManager* name with a directory property name,
 * such as LastName with "sn" and UserName with "userPrincipalName".
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    internal class InitiatorManagerPropertiesHandler : InitiatorDNPropertyCustomPropertiesHandler
    {
        internal override string GetReferencedObjectDNProperty()
        {
            return "manager";
        }

        /// <summary>
        /// Lookups ignore case because the map uses OrdinalIgnoreCase, so adm-initiatormanagerdn
        /// matches "distinguishedName".
        /// </summary>
        private static readonly Dictionary<string, string> map =
            new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
            {
                { "adm-InitiatorManagerDN", "distinguishedName" },
                { "adm-InitiatorManagerEmail", "mail" },
                { "adm-InitiatorManagerFirstName", "givenName" },
                { "adm-InitiatorManagerLastName", "sn" },
                { "adm-InitiatorManagerFullName", "cn" },
                { "adm-InitiatorManagerUserName", "userPrincipalName" },
                { "adm-InitiatorManagerMobile", "#mobilePlaceholder" },
                { "adm-InitiatorManagerPhone", "telephoneNumber" },
                { "adm-InitiatorManagerDisplayName", "displayName" },
                { "adm-InitiatorManagerParentDN", "adm-ParentDN" },
            };

        protected override Dictionary<string, string> GetPropertyMap()
        {
            return map;
        }
    }
}
