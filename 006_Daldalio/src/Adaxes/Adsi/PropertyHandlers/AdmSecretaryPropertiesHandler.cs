/*
 * Gives a DN-reference base handler the attribute name "secretary" and a table pairing each
 * adm-Secretary* property with an attribute name.
 */
using System.Collections.Generic;
using LdapAttributes = Daldalio.Adaxes.Ldap.AttributeNames;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
	internal class AdmSecretaryPropertiesHandler : DNPropertyCustomPropertiesHandler
	{
		internal override string GetReferencedObjectDNProperty() => "secretary";
		
		protected override Dictionary<string, string> GetPropertyMap() => map;
		
		/// <summary>
		/// Keys compare ordinally and ignore case; a duplicate key would throw when the class
		/// initializes.
		/// </summary>
		static readonly Dictionary<string, string> map = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
		{
			{ "adm-SecretaryEmail", "mail" },
			{ "adm-SecretaryFirstName", "givenName" },
			{ "adm-SecretaryLastName", "sn" },
			{ "adm-SecretaryFullName", "cn" },
			{ "adm-SecretaryUserName", "userPrincipalName" },
			{ "adm-SecretaryMobile", "#mobilePlaceholder" },
			{ "adm-SecretaryPhone", "telephoneNumber" },
			{ "adm-SecretaryDisplayName", "displayName" },
			{ "adm-SecretaryParentDN", "adm-ParentDN" }
		};
	}
}
