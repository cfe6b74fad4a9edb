/*
 * Gives a DN-reference base handler the attribute name "manager" and a table pairing each
 * adm-Manager* property with an attribute name.
 */
using System.Collections.Generic;
using LdapAttributes = Daldalio.Adaxes.Ldap.AttributeNames;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
	internal class AdmManagerPropertiesHandler : DNPropertyCustomPropertiesHandler
	{
		internal override string GetReferencedObjectDNProperty() => "manager";
		
		protected override Dictionary<string, string> GetPropertyMap() => map;

		/// <summary>
		/// Ordinal, case-insensitive keys, so any casing of a property name finds its entry.
		/// </summary>
		static readonly Dictionary<string, string> map = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
		{
			{ "adm-ManagerEmail", "mail" },
			{ "adm-ManagerFirstName", "givenName" },
			{ "adm-ManagerLastName", "sn" },
			{ "adm-ManagerFullName", "cn" },
			{ "adm-ManagerUserName", "userPrincipalName" },
			{ "adm-ManagerMobile", "#mobilePlaceholder" },
			{ "adm-ManagerPhone", "telephoneNumber" },
			{ "adm-ManagerDisplayName", "displayName" },
			{ "adm-ManagerParentDN", "adm-ParentDN" }
		};
	}
}
