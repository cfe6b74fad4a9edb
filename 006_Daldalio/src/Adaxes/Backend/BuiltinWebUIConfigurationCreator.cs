/*
 * Creates and fills in the built-in web interface configuration objects. A subclass supplies the
 * directory object class, a fixed built-in id and its own settings, and this base class applies
 * the shared defaults. The Guid overload binds the web UI configuration container, creates a child
 * object named after the creator, fills it through the configuration overload and commits it with
 * SetInfo. The configuration overload applies help and support links, sign-in page options, logo
 * and colors, then the subclass settings last, so any value the subclass sets wins.
 * GetBuiltinConfigurationCreators maps four well-known ids to their creators.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Backend
{
    internal abstract class BuiltinWebUIConfigurationCreator : BuiltinConfigObjectCreator
    {
        protected abstract string ObjectClass { get; }

        protected abstract Guid BuiltInObjectId { get; }

        protected abstract void SetConfigurationSettings(IAdmWebUIConfiguration webUIConfiguration);

        public override void InitializeBuiltinObject(Guid configObjectGuid)
        {
            // The bind sits outside the try, so a failure to reach the container propagates to the
            // caller rather than being logged.
            IADsContainer container = (IADsContainer)AdmObjectBinder.BindToObject(
                WebUIConfigurationSettings.Instance.WebUIConfigurationContainerPath,
                (ClientContext)null, false, null);

            try
            {
                // Passes null as the object to restore, so a brand-new object is always created;
                // any creation or commit error is caught below and only logged with this creator's
                // Name.
                CreateBuiltinObject(container, configObjectGuid, Name, null);
            }
            catch (Exception ex)
            {
                LogCreateBuiltinObjectError(
                    ex,
                    Utils.SystemLog.LogMessagesService.ErrorCreateWebUiType, Name);
            }
        }

        public void InitializeBuiltinObject(IAdmWebUIConfiguration configuration)
        {
            // The empty format string gives the same output as "D", 32 hex digits in hyphenated
            // groups, formatted invariantly so the stored id does not vary by culture.
            configuration.InitialBuiltInConfigurationId = this.BuiltInObjectId.ToString("", CultureInfo.InvariantCulture);
            this.SetHelpAndSupportLinks(configuration);
            SetPageCustomizationSettings(configuration);
            SetLogoSettings(configuration);
            SetDesignColorsSettings(configuration);
            // Runs after every shared default, so the subclass can overwrite any of them.
            SetConfigurationSettings(configuration);
        }

        protected override IAdmObject CreateBuiltinObject(
            IADsContainer container,
            Guid configObjectGuid,
            string configObjectName,
            IAdmObject objectToRestore)
        {
            // The relative name uses the cn attribute with the creator's Name, so each creator
            // yields one fixed child name in the container.
            string rdn = new Rdn("cn", configObjectName).ToString();

            // Create web UI type object.
            IAdmWebUIConfiguration configObject =
                (IAdmWebUIConfiguration) container.Create(this.ObjectClass, rdn);

            this.InitializeBuiltinObject(configObject);
            // Nothing set above is persisted until SetInfo commits the new object.
            configObject.SetInfo();

            return (IAdmObject)configObject;
        }

        /// <summary>
        /// Builds a new dictionary with new creator instances on every call, keyed by the
        /// well-known object ids.
        /// </summary>
        public static System.Collections.Generic.Dictionary<Guid, BuiltinConfigObjectCreator> GetBuiltinConfigurationCreators()
        {
            return new System.Collections.Generic.Dictionary<Guid, BuiltinConfigObjectCreator>
            {
                {
                    WellKnownBuiltinConfigObjects.WebUICommonSignInPage,
                    new CommonSignInConfigurationCreator()
                },
                {
                    WellKnownBuiltinConfigObjects.WebUITypeGuidAdmin,
                    new AdminWebUITypeConfigurationCreator()
                },
                {
                    WellKnownBuiltinConfigObjects.WebUITypeGuidHelpDesk,
                    new HelpDeskWebUITypeConfigurationCreator()
                },
                {
                    WellKnownBuiltinConfigObjects.WebUITypeGuidSelfService,
                    new SelfServiceWebUITypeConfigurationCreator()
                }
            };
        }

        /// <summary>
        /// Reads the current settings, lets the overridable initializer edit them, then assigns
        /// them back so the edits go through the property setter.
        /// </summary>
        private void SetHelpAndSupportLinks(IAdmWebUIConfiguration webUIConfiguration)
        {
            IAdmWebUIHelpSupportLinkSettings settings = webUIConfiguration.HelpSupportLinkSettings;
            this.InitHelpAndSupportLinks(settings);
            webUIConfiguration.HelpSupportLinkSettings = settings;
        }

        /// <summary>
        /// Default: help link hidden with an empty URL, support link shown pointing to "#/Support",
        /// and both opening in the same window; subclasses can override this.
        /// </summary>
        protected virtual void InitHelpAndSupportLinks(IAdmWebUIHelpSupportLinkSettings settings)
        {
            settings.HelpLink.DisplayEnabled = false;
            settings.HelpLink.HintText = "Configuration.Help";
            settings.HelpLink.TargetBlankEnabled = false;
            settings.HelpLink.Text = "Configuration.Help";
            settings.HelpLink.Url = string.Empty;
                        
            settings.SupportLink.DisplayEnabled = true;
            settings.SupportLink.HintText = "Configuration.Support";
            settings.SupportLink.TargetBlankEnabled = false;
            settings.SupportLink.Text = "Configuration.Support";
            settings.SupportLink.Url = "#/Support";
        }

        /// <summary>
        /// Starts from a new settings object rather than the existing one, so any field not set
        /// here keeps that type's defaults.
        /// </summary>
        private static void SetPageCustomizationSettings(IAdmWebUIConfiguration webUIConfiguration)
        {
            AdmWebUISignInPageCustomizationSettings pageSettings =
                new AdmWebUISignInPageCustomizationSettings();
            pageSettings.HelpSupportLinksEnabled = true;
            pageSettings.LanguageSelectionEnabled = true;
            webUIConfiguration.SignInPageCustomizationSettings = pageSettings;
        }

        private static void SetLogoSettings(IAdmWebUIConfiguration webUIConfiguration)
        {
            AdmWebUIDesignLogoSettings logoSettings =
                new AdmWebUIDesignLogoSettings();
            logoSettings.LogoEnabled = true;
            webUIConfiguration.DesignLogoSettings = logoSettings;
        }

        /// <summary>
        /// Unlike the logo and sign-in settings, this starts from the existing color settings and
        /// changes eight colors, so any color not listed keeps its current value.
        /// </summary>
        private static void SetDesignColorsSettings(IAdmWebUIConfiguration webUIConfiguration)
        {
            IAdmWebUIDesignColorsSettings settings = webUIConfiguration.DesignColorsSettings;
            settings.Accent1Color = Transform.CreateRgbColorValue(0x02, 0x88, 0xD1); // Light blue 700
            settings.Accent2Color = Transform.CreateRgbColorValue(0x2B, 0x57, 0x9A);
            settings.ActionButtonsColor = Transform.CreateRgbColorValue(0x21, 0x96, 0xF3); // Blue 500
            settings.PanesBackgroundColor = Transform.CreateRgbColorValue(0xFA, 0xFA, 0xFA); // Grey 50
            settings.PanesBorderColor = Transform.CreateRgbColorValue(0xDD, 0xDD, 0xDD);
            settings.SelectedItemBackgroundColor = Transform.CreateRgbColorValue(0xC9, 0xE0, 0xF7);
            settings.SelectedItemBorderColor = Transform.CreateRgbColorValue(0x62, 0xA2, 0xE4);
            settings.ErrorsAndAlertsColor = Transform.CreateRgbColorValue(0xB0, 0x3C, 0x3F);
            webUIConfiguration.DesignColorsSettings = settings;
        }
    }
}
