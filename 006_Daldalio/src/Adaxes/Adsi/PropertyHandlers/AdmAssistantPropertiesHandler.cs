/*
 * Gives a DN-reference base handler two things: the attribute name "assistant", and a table that
 * pairs each adm-Assistant* property with the attribute name it stands for.
 */
using System.Collections.Generic;
using LdapAttributes = Daldalio.Adaxes.Ldap.AttributeNames;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
	internal class AdmAssistantPropertiesHandler : DNPropertyCustomPropertiesHandler
	{
		internal override string GetReferencedObjectDNProperty() => "assistant";
		
		protected override Dictionary<string, string> GetPropertyMap() => map;

		/// <summary>
		/// Keys match ordinally and ignore case, so "adm-assistantemail" finds the same entry as
		/// "adm-AssistantEmail".
		/// </summary>
		static readonly Dictionary<string, string> map = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
		{
			{ "adm-AssistantEmail", "mail" },
			{ "adm-AssistantFirstName", "givenName" },
			{ "adm-AssistantLastName", "sn" },
			{ "adm-AssistantFullName", "cn" },
			{ "adm-AssistantUserName", "userPrincipalName" },
			{ "adm-AssistantMobile", "#mobilePlaceholder" },
			{ "adm-AssistantPhone", "telephoneNumber" },
			{ "adm-AssistantDisplayName", "displayName" },
			{ "adm-AssistantParentDN", "adm-ParentDN" }
		};
	}
}
