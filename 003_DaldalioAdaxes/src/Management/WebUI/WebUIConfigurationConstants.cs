/*
 * Gathers shared web UI configuration values: GUIDs for configurations and built-in
 * configurations, field name constants with a common prefix, custom command defaults, and advanced
 * parameter names with their defaults and bounds. The GUIDs are static readonly because Guid
 * cannot be a const; every other member is a compile-time constant, copied into callers when they
 * are built.
 */
using System;

namespace Daldalio.Adaxes.Management.WebUI
{
    public static class WebUIConfigurationConstants
    {
        /// <summary>
        /// Parsed once when the class initializes; the Guid constructor accepts the braced form
        /// used here.
        /// </summary>
        public static readonly Guid AdminConfigurationId = new Guid("{47174828-BD8C-4113-B1E8-E8FBAA9EFD1A}");
        public static readonly Guid HelpDeskConfigurationId = new Guid("{8A7D7DF9-6C57-44C5-B55C-434551B2DD3E}");
        public static readonly Guid SelfServiceConfigurationId = new Guid("{3B18BB14-BFAD-4B71-ACDF-98DC3D664521}");

        public static readonly Guid CommonSignInPageBuiltInConfigurationId = new Guid("{F3921FD4-6872-431A-8B2A-B218E7AA4D1F}");
        public static readonly Guid AdminBuiltInConfigurationId = new Guid("{D6556EA0-73D2-4516-B579-ED098699FB2F}");
        public static readonly Guid HelpDeskBuiltInConfigurationId = new Guid("{28A485A3-FF05-4E1E-95FD-DE8B00A8EC3F}");
        public static readonly Guid SelfServiceBuiltInConfigurationId = new Guid("{19DB64F5-F6D7-4C43-A424-DF60B0531156}");
        
        public const string CommonSignInConfigurationName = "CommonSignIn";

        /// <summary>
        /// Each field name below begins with WkFieldPrefix; for example, "wkfield-address" is the
        /// prefix followed by "address".
        /// </summary>
        public const string AddressWkField = "wkfield-address";
        public const string PasswordExpirationWkField = "wkfield-passwordExpiration";
        public const string ShowCreateMailboxFormWkField = "wkfield-showCreateMailboxForm";

        public const string ComputerRoleWkField = "wkfield-computerRole";
        public const string PrincipalCanJoinComputerWkField = "wkfield-principalCanJoinComputer";
        public const string CreateComputerOptionsWkField = "wkfield-createComputerOptions";

        public const string ForestNameWkField = "wkfield-forestName";
        public const string ForestFunctionalLevelWkField = "wkfield-forestFunctionalLevel";
        /// <summary>
        /// Matches the start of every wkfield constant above, so changing it alone breaks that
        /// match.
        /// </summary>
        public const string WkFieldPrefix = "wkfield-";

        public const string MyAccountObjectClassName = "adm-WebUIMyAccount";

        public const string SupportPageUrl = "#/Support";

        public const int CustomCommandDefaultGroupIndex = 3;
        public const int CustomCommandDefaultOrderPriority = 0;


        /// <summary>
        /// Advanced parameter names use a dotted Section.Name form, grouped here under Security and
        /// Common.
        /// </summary>
        public const string AdvParamNameIFrameEmbeddingAllowed = "Security.IFrameEmbeddingAllowed";
        public const string AdvParamNameEncryptSensitiveDataEnabled = "Security.EncryptSensitiveDataEnabled";
        public const string AdvParamNameAuthTicketLifeTime = "Security.AuthTicketLifeTime";
        /// <summary>
        /// The default of 30 lies within the 1 to 720 range given by the next two constants.
        /// </summary>
        public const int AdvParamNameAuthTicketLifeTimeDefaultValue = 30;
        public const int AdvParamNameAuthTicketLifeTimeMinValue = 1;
        public const int AdvParamNameAuthTicketLifeTimeMaxValue = 720;
        public const string AdvParamNameSignInSessionLifeTime = "Security.SignInSessionLifeTime";
        /// <summary>
        /// Default 10 with a minimum of 1; no maximum constant is defined for this parameter.
        /// </summary>
        public const int AdvParamNameSignInSessionLifeTimeDefaultValue = 10;
        public const int AdvParamNameSignInSessionLifeTimeMinValue = 1;
        public const string AdvParamNameRequestSigningEnabled = "Security.RequestSigningEnabled";
        public const string AdvParamNameAllowedForRedirectionHosts = "Security.AllowedForRedirectionHosts";
        public const string AdvParamNameIsLegacyAuthEndpointEnabled = "Security.IsLegacyAuthEndpointEnabled";
        public const string AdvParamNameDisplayNameProperties = "Common.DisplayNameProperties";
        public const string AdvParamUseMyPropertiesPageAsDefault = "Common.UseMyPropertiesPageAsDefault";
    }
}
