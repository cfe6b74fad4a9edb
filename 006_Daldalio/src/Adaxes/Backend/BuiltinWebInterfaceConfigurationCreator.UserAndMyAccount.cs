/*
 * Builds the built-in forms-and-views configuration for the user object type and for My Account.
 * The user method fills four on-premises section arrays through one out-parameter helper and four
 * Azure arrays through another. It then pairs each array with its Default or Azure counterpart
 * under the object view and the create, modify and rename forms. The My Account method returns
 * null unless a subclass overrides it.
 */
using Daldalio.Adaxes.Adsi;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Backend
{
    internal abstract partial class BuiltinWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreatorBase
    {
        #region User
        /// <summary>
        /// Navigation links are turned on for the object view and the modify form, and turned off
        /// for the create and rename forms, in both the Default and Azure settings.
        /// </summary>
        protected virtual ObjectTypeConfigurationDto CreateFormsAndViewsForUser()
        {
            DirectoryObjectViewSectionDtoBase[] defaultSections,
                                                createSections,
                                                modifySections,
                                                renameSections;
            // The out arguments come back in the order default, create, modify, rename; swapping
            // them would silently attach a form's sections to the wrong form below.
            this.CreateFormsAndViewsForUserOnPrem(out defaultSections, out createSections, out modifySections, out renameSections);

            DirectoryObjectViewSectionDtoBase[] defaultSections_Azure,
                                                createSections_Azure,
                                                modifySections_Azure,
                                                renameSections_Azure;
            // The Azure arrays use the same order and are kept separate from the OnPrem ones, so
            // each form can show different sections per directory kind.
            this.CreateFormsAndViewsForUserAzure(out defaultSections_Azure, out createSections_Azure, out modifySections_Azure, out renameSections_Azure);

            // ObjectType "user" keys this entry; each form holds its own Default and Azure
            // settings objects.
            return new ObjectTypeConfigurationDto
            {
                ObjectType = "user",
                ObjectView = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = true,
                        Sections = defaultSections
                    },

                    Azure = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = true,
                        Sections = defaultSections_Azure
                    }
                },

                CreateForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = createSections
                    },

                    Azure = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = createSections_Azure
                    }
                },

                ModifyForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = true,
                        Sections = modifySections
                    },

                    Azure = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = true,
                        Sections = modifySections_Azure
                    }
                },

                RenameForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = renameSections
                    },

                    Azure = new DirectoryObjectViewSettingsDto
                    {
                        NavigationLinksEnabled = false,
                        Sections = renameSections_Azure
                    }
                },
            };
        }
        #endregion
        #region My Account
        protected virtual ObjectTypeConfigurationDto CreateFormsAndViewsForMyAccount()
        {
            // Callers get null from this base implementation, so any My Account configuration must
            // come from an override.
            return null;
        }
        #endregion
    }
}
