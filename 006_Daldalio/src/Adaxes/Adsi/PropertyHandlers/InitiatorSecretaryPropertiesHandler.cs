/*
 * Configures the initiator DN handler for the secretary. GetReferencedObjectDNProperty returns
 * "secretary", and the map pairs each adm-InitiatorSecretary* name with a directory property name,
 * such as Phone with "telephoneNumber" and ParentDN with "adm-ParentDN".
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    internal class InitiatorSecretaryPropertiesHandler : InitiatorDNPropertyCustomPropertiesHandler
    {
        internal override string GetReferencedObjectDNProperty()
        {
            return "secretary";
        }

        /// <summary>
        /// The map uses OrdinalIgnoreCase, so adm-initiatorsecretaryemail matches the same "mail"
        /// entry as the mixed-case key.
        /// </summary>
        private static readonly Dictionary<string, string> map =
            new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
            {
                { "adm-InitiatorSecretaryDN", "distinguishedName" },
                { "adm-InitiatorSecretaryEmail", "mail" },
                { "adm-InitiatorSecretaryFirstName", "givenName" },
                { "adm-InitiatorSecretaryLastName", "sn" },
                { "adm-InitiatorSecretaryFullName", "cn" },
                { "adm-InitiatorSecretaryUserName", "userPrincipalName" },
                { "adm-InitiatorSecretaryMobile", "#mobilePlaceholder" },
                { "adm-InitiatorSecretaryPhone", "telephoneNumber" },
                { "adm-InitiatorSecretaryDisplayName", "displayName" },
                { "adm-InitiatorSecretaryParentDN", "adm-ParentDN" },
            };

        protected override Dictionary<string, string> GetPropertyMap()
        {
            return map;
        }
    }
}
