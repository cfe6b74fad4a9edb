/*
 * String keys for field configuration parameters, covering account options, a base container,
 * object type and LDAP filters, auto-start search and custom boolean texts.
 */
namespace Daldalio.Adaxes.Web.Configuration
{
	#region FieldConfigurationParameters

	public static class FieldConfigurationParameters
	{
		/// <summary>
		/// Const values are copied into callers at compile time, so changing one means rebuilding
		/// any other assembly that uses it.
		/// </summary>
		public const string AccountOptions = "accountOptions";
		public const string BaseContainerDNEnabled = "baseContainerDNEnabled";
		public const string BaseContainerDN = "baseContainerDN";
		public const string ObjectTypeFilterEnabled = "objectTypeFilterEnabled";
		public const string CommonObjectTypes = "commonObjectTypes";
		public const string ObjectTypes = "objectTypes";
		public const string LdapFilterEnabled = "ldapFilterEnabled";
		public const string LdapFilter = "ldapFilter";
		public const string AutoStartSearch = "autoStartSearch";
		public const string BoolParameters = "boolParameters";
		public const string CustomTrueText = "customTrueText";
		public const string CustomFalseText = "customFalseText";
	}

	#endregion
}
