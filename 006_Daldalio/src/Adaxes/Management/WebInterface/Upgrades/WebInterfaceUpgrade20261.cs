/*
 * Upgrade step that touches only the actions and formsAndViews elements of Web interface
 * configurations, and nothing in common sign-in configurations. After the base upgrade runs, every
 * Microsoft 365 property edit action and every M365 properties section gets CreateAccountEnabled
 * set to true.
 */
using System;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Management.WebInterface.Upgrades
{
    internal class WebInterfaceUpgrade20261 : WebInterfaceUpgrade
    {
        protected override string[] GetCommonSignInElementsToUpgrade()
        {
            return Array.Empty<string>();
        }

        protected override string[] GetWebUIElementsToUpgrade()
        {
            return new[]
            {
                "actions",
                "formsAndViews",
            };
        }

        /// <summary>
        /// Keeps the base result and adds this step's own change, so either one marks the action as
        /// changed.
        /// </summary>
        protected override bool UpgradeAction(ActionDtoBase action, UpgradeContext context)
        {
            var changed = base.UpgradeAction(action, context);

            if (action.Type == ActionType.EditMicrosoft365Properties)
            {
                var editM365PropAction = (ModifyM365PropertiesActionDto)action;
                changed |= UpgradeEditM365PropAction(editM365PropAction);
            }

            return changed;
        }

        /// <summary>
        /// Sets the flag without checking its current value, so it always reports a change.
        /// </summary>
        private static bool UpgradeEditM365PropAction(ModifyM365PropertiesActionDto config)
        {
            config.ParametersCustomization.CustomizedValue.CreateAccountEnabled = true;
            
            return true;
        }

        protected override bool UpgradeFormsAndViews(DirectoryObjectViewSectionDtoBase config, string objectType, FormViewType viewType, DirectoryType directoryType, UpgradeContext context)
        {
            var result = base.UpgradeFormsAndViews(config, objectType, viewType, directoryType, context);

            // The same flag as for the edit action, here set on form and view sections.
            if (config.Type == SectionType.M365Properties)
            {
                ((M365PropertiesSectionDto)config).Parameters.CreateAccountEnabled = true;
                result = true;
            }

            return result;
        }
    }
}
