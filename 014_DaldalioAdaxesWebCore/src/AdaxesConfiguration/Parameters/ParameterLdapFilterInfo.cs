/*
 * Describes an LDAP filter parameter whose only extra setting is whether an empty value is
 * allowed; its Type is always LDAPFilter.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public class ParameterLdapFilterInfo : ParameterInfo
	{
		public ParameterLdapFilterInfo(
			string id,
			string name,
			string displayName,
			object defaultValue,
			string hint,
			string helpText,
			bool allowEmptyValue)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			// Only stored; nothing here checks DefaultValue against it.
			this.allowEmptyValue = allowEmptyValue;
		}

		#region Properties

		public override ParameterType Type => ParameterType.LDAPFilter;

		public bool AllowEmptyValue
		{
			get
			{
				return allowEmptyValue;
			}
		}

		#endregion

		private readonly bool allowEmptyValue;
	}
}
