/*
 * Gives a DN-reference base handler two things: the attribute name "managedBy", and a table that
 * pairs each adm-ManagedBy* property with an attribute name.
 */
using System.Collections.Generic;
using LdapAttributes = Daldalio.Adaxes.Ldap.AttributeNames;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    internal class AdmManagedByPropertiesHandler : DNPropertyCustomPropertiesHandler
    {
        internal override string GetReferencedObjectDNProperty() => "managedBy";
        
        protected override Dictionary<string, string> GetPropertyMap() => map;
        
        /// <summary>
        /// Lookups ignore case ordinally; each key occurs once, since the collection initializer
        /// would throw on a duplicate.
        /// </summary>
        static readonly Dictionary<string, string> map = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
        {
            { "adm-ManagedByEmail", "mail" },
            { "adm-ManagedByFirstName", "givenName" },
            { "adm-ManagedByLastName", "sn" },
            { "adm-ManagedByFullName", "cn" },
            { "adm-ManagedByUserName", "userPrincipalName" },
            { "adm-ManagedByMobile", "#mobilePlaceholder" },
            { "adm-ManagedByPhone", "telephoneNumber" },
            { "adm-ManagedByDisplayName", "displayName" },
            { "adm-ManagedByParentDN", "adm-ParentDN" },
        };
    }
}
