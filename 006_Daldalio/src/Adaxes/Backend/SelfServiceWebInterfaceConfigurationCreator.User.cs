/*
 * Overrides the base creator's user step so the self-service web interface gets a "user"
 * object-type configuration. Two helpers each fill four tab collections through out parameters,
 * one set for on-premises objects and one for Azure. Both helpers run before the result is
 * assembled, because every form pairs one tab set from each.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Backend
{
	/// <summary>
	/// Creates self-service web interface configuration. Uses BuiltinWebInterfaceConfigurationCreator as a base.
	/// </summary>
	internal partial class SelfServiceWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreator
	{
        /****************************************************************************/
        protected override ObjectTypeConfigurationDto CreateFormsAndViewsForUser()
        {
            // Create regular tabs for the user
            CreateFormsAndViewsForUserOnPrem(out var viewTabsOnPrem, out var createFormTabsOnPrem, out var modifyFormTabsOnPrem, out var renameFormTabsOnPrem);
            // Each Azure collection goes into the Azure slot of the same form whose Default slot
            // takes the matching on-premises collection from the call above.
            CreateFormsAndViewsForUserAzure(out var viewTabsAzure, out var createFormTabsAzure, out var modifyFormTabsAzure, out var renameFormTabsAzure);

            // Navigation links are enabled for the object view and the modify form but disabled
            // for the create and rename forms. The forms differ only in this flag and in which tab
            // sets they use.
            return new ObjectTypeConfigurationDto
            {
                ObjectType = "user",
                ObjectView = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto { NavigationLinksEnabled = true, Sections = viewTabsOnPrem },
                    Azure = new DirectoryObjectViewSettingsDto { NavigationLinksEnabled = true, Sections = viewTabsAzure }
                },
                CreateForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto { NavigationLinksEnabled = false, Sections = createFormTabsOnPrem },
                    Azure = new DirectoryObjectViewSettingsDto { NavigationLinksEnabled = false, Sections = createFormTabsAzure }
                },
                ModifyForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto { NavigationLinksEnabled = true, Sections = modifyFormTabsOnPrem },
                    Azure = new DirectoryObjectViewSettingsDto { NavigationLinksEnabled = true, Sections = modifyFormTabsAzure }
                },
                RenameForm = new DirectoryObjectViewDto
                {
                    Default = new DirectoryObjectViewSettingsDto { NavigationLinksEnabled = false, Sections = renameFormTabsOnPrem },
                    Azure = new DirectoryObjectViewSettingsDto { NavigationLinksEnabled = false, Sections = renameFormTabsAzure }
                }
            };
        }
	}
}
