namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    ///   Contains names of field parameters, used in the Configuration file.
    /// </summary>
    public static class FieldConfigurationParameters
    {
        /// <summary>
        ///   <c>accountOptions</c> field parameter name.
        /// </summary>
        public const string AccountOptions = "accountOptions";

        /// <summary>
        ///   <c>baseContainerDNEnabled</c> field parameter name.
        /// </summary>
        public const string BaseContainerDNEnabled = "baseContainerDNEnabled";

        /// <summary>
        ///   <c>baseContainerDN</c> field parameter name.
        /// </summary>
        public const string BaseContainerDN = "baseContainerDN";

        /// <summary>
        ///   <c>objectTypeFilterEnabled</c> field parameter name.
        /// </summary>
        public const string ObjectTypeFilterEnabled = "objectTypeFilterEnabled";

        /// <summary>
        ///   <c>commonObjectTypes</c> field parameter name.
        /// </summary>
        public const string CommonObjectTypes = "commonObjectTypes";

        /// <summary>
        ///   <c>objectTypes</c> field parameter name.
        /// </summary>
        public const string ObjectTypes = "objectTypes";

        /// <summary>
        ///   <c>ldapFilterEnabled</c> field parameter name.
        /// </summary>
        public const string LdapFilterEnabled = "ldapFilterEnabled";

        /// <summary>
        ///   <c>ldapFilter</c> field parameter name.
        /// </summary>
        public const string LdapFilter = "ldapFilter";

        /// <summary>
        ///   <c>autoStartSearch</c> field parameter name.
        /// </summary>
        public const string AutoStartSearch = "autoStartSearch";

        /// <summary>
        ///   <c>boolParameters</c> field parameter name.
        /// </summary>
        public const string BoolParameters = "boolParameters";

        /// <summary>
        ///   <c>customTrueText</c> field parameter name.
        /// </summary>
        public const string CustomTrueText = "customTrueText";

        /// <summary>
        ///   <c>customFalseText</c> field parameter name.
        /// </summary>
        public const string CustomFalseText = "customFalseText";
    }
}
