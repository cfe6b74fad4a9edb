/*
 * String constants for the Entra ID connector: Microsoft Graph object type names, group visibility
 * and group type values, user types, password policy names, keys for delta data and OData bind
 * entries, an error code, a plan status and a service name, plus the list of object types in sync.
 * Values are compared elsewhere as written, so their exact spelling and casing matter.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
    internal static class AzureADConstants
    {
        public const string AzureADDisplayName = "Entra ID";

        public const string ObjectTypeUser = "microsoft.graph.user";

        public const string ObjectTypeGroup = "microsoft.graph.group";

        public const string GroupVisibilityPublic = "Public";
        public const string GroupVisibilityPrivate = "Private";
        /// <summary>
        /// The casing differs from the two visibility values above; the constant keeps the value
        /// exactly as it is written here.
        /// </summary>
        public const string GroupVisibilityHiddenMembership = "Hiddenmembership";

        public const string GroupTypeUnified = "Unified";
        public const string GroupTypeDynamicMembership = "DynamicMembership";

        public const string UserTypeMember = "Member";
        public const string UserTypeGuest = "Guest";

        public const string PasswordPolicyNone = "None";
        public const string PasswordPolicyDisablePasswordExpiration = "DisablePasswordExpiration";
        public const string PasswordPolicyDisableStrongPassword = "DisableStrongPassword";

        public const string AdditionalDataKeyChanges = "changes";
        /// <summary>
        /// The suffix is appended to a property name to form a delta key in additional data.
        /// </summary>
        public const string AdditionalDataKeyDeltaSuffix = "@delta";

        public const string ErrorCodeObjectConflict = "ObjectConflict";

        /// <summary>
        /// Both bind keys are property names that carry an OData reference to a definition or
        /// presentation rather than an inline value.
        /// </summary>
        public const string GpoDefinitionODataBindKey = "definition@odata.bind";
        public const string GpoPresentationODataBindKey = "presentation@odata.bind";
        public const string GpoPresentationValueTypeText = "#microsoft.graph.groupPolicyPresentationValueText";
        public const string GpoPresentationValueTypeDecimal = "#microsoft.graph.groupPolicyPresentationValueDecimal";

        public const string DeviceConfigurationTypeMacOSCustomApp = "#microsoft.graph.macOSCustomAppConfiguration";
        public const string PlanStatusEnabled = "Enabled";

        public const string ServiceNameExchange = "exchange";

        /// <summary>
        /// The array is static readonly, so the reference is fixed but its four elements can still
        /// be reassigned by any code in the assembly.
        /// </summary>
        public static readonly string[] AzureADSyncTypes = new string[] {
            "user", 
            "adm-RoomMailbox", 
            "adm-EquipmentMailbox", 
            "group"
        };
    }
}
