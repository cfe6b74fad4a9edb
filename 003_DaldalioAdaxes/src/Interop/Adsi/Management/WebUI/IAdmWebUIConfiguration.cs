/*
 * Defines one web UI configuration as a directory object, since it extends IAdmTop. It offers
 * translations through a Get and Set method pair, a check of whether the configuration is allowed
 * on a given server, and replaceable settings objects for server access, advanced parameters,
 * design, the help link, the footer and sign-in.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Represents an Adaxes Web UI configuration.
    /// </summary>
    [ComVisible(true)]
    [Guid("97440D15-BE66-5E6F-A2B3-DC22D924D0D4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIConfiguration : IAdmTop
    {
        /// <summary>
        /// GetTranslations and SetTranslations work on the whole IAdmWebUITranslation array, not on
        /// single entries.
        /// </summary>
        IAdmWebUITranslation[] GetTranslations();

        void SetTranslations(IAdmWebUITranslation[] translationsArg);

        /// <summary>
        /// IsAllowedOn asks about one server, given by object reference.
        /// AccessControlForWebServers, declared next, holds an access control mode with allowed and
        /// denied item lists.
        /// </summary>
        bool IsAllowedOn(IAdmObjectReference serverObjRefArg);

        IAdmWebUIAccessControlSettings AccessControlForWebServers { get; set; }

        IAdmWebUIAdvancedParameters AdvancedParameters { get; set; }

        IAdmWebUIDesignColorsSettings DesignColorsSettings { get; set; }

        IAdmWebUIDesignFaviconSettings DesignFaviconSettings { get; set; }

        IAdmWebUIDesignLogoSettings DesignLogoSettings { get; set; }

        bool Enabled { get; set; }

        IAdmWebUIHelpSupportLinkSettings HelpSupportLinkSettings { get; set; }

        IAdmWebUIPageFooterSettings PageFooterSettings { get; set; }

        /// <summary>
        /// IAdmWebUICommonSignInConfiguration redeclares this property, which hides it on that
        /// interface.
        /// </summary>
        string InitialBuiltInConfigurationId { get; set; }

        IAdmWebUISignInAutoLogonSettings SignInAutoLogonSettings { get; set; }

        IAdmWebUISignInBruteForceProtectionSettings SignInBruteForceProtectionSettings { get; set; }

        IAdmWebUISignInPageCustomizationSettings SignInPageCustomizationSettings { get; set; }

        IAdmWebUISignInUsernameSettings SignInUsernameSettings { get; set; }
    }
}
