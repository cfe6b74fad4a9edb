/*
 * Holds the remoting URIs under which service objects are published; every value ends in .rem, the
 * suffix used by .NET Remoting endpoints. Clients and the service have to agree on each string, so
 * changing a value changes which endpoint is requested.
 */
namespace Daldalio.Adaxes
{
    /// <summary>
    /// <b>AdmUris</b> class contains remoting URIs of Adaxes service objects
    /// </summary>
    internal static class AdmUris
    {
        public const string EchoService = "EchoService.rem";
        public const string ObjectFactory = "ObjectFactory.rem";
        public const string WellKnownContainerResolver = "WellKnownContainerResolver.rem";
        /// <summary>
        /// The URI text is ServiceSchema.rem, not the member name, so renaming the member must not
        /// change the string.
        /// </summary>
        public const string ServiceDirectorySchema = "ServiceSchema.rem";
        public const string SponsorManager = "SponsorManager.rem";
        public const string ConfigurationInfoFactory = "ConfigurationInfoFactory.rem";
        public const string SessionManager = "SessionManager.rem";
        public const string NoticeBoardManager = "NoticeBoardManager.rem";
        public const string QueriesObjectsFactory = "QueriesObjectsFactory.rem";
        public const string SelfPasswordResetManagerFactory = "SelfPasswordResetManagerFactory.rem";
        public const string UsernameOpsManager = "UsernameOpsManager.rem";
        public const string LogCommunicationInfoProvider = "LogCommunicationInfoProvider.rem";
        public const string ServiceDateTime = "ServiceDateTime.rem";
        public const string AttributeAliasProvider = "AttributeAliasProvider.rem";
        public const string AttributeFriendlyNamesProvider = "AttributeFriendlyNamesProvider.rem";
        public const string AuthenticationManagerProvider = "AuthenticationManagerProvider.rem";
        public const string ApprovalRequestOpsManager = "ApprovalRequestOpsManager.rem";
        public const string ManagedDomainsOps = "ManagedDomainsOps.rem";
        public const string DirectoryObjectRequirementsFactory = "DirectoryObjectRequirementsFactory.rem";
        public const string EditDirectoryValueSessionProvider = "EditDirectoryValueSessionProvider.rem";
        public const string ServiceApiDispatcherFactory = "ServiceApiDispatcherFactory.rem";
    }
}
