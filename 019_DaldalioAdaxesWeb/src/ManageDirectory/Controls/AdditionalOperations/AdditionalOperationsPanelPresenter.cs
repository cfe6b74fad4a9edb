/*
 * Builds the operation panels for a target object and splits them between the main panel and the
 * "other operations" rollup. LoadOperations clears both containers and adds a panel for each
 * custom command of the object type. It skips commands whose id is not a Guid and those whose
 * matching configuration entry is disabled. It then adds a panel for each enabled configured
 * operation that is not a custom command, and finally an AddToBasket panel in the rollup. On
 * PreRender the rollup's container is hidden when none of its panels is visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    /// <summary>
    /// Represents logic of presentation of a panel with additional operations.
    /// </summary>
    public class AdditionalOperationsPanelPresenter : AuthenticatedUserPresenter<IAdditionalOperationsPanel>
    {
        public AdditionalOperationsPanelPresenter(IAdditionalOperationsPanel view) : base(view)
        {
            View.PreRender += View_PreRender;
        }

        /// <summary>
        /// Adds object properties required for operating the panel. 
        /// </summary>
        public static void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            if (requiredProperties == null)
            {
                throw new ArgumentNullException("requiredProperties");
            }

            // objectClass is the one property this panel needs.
            requiredProperties.Add("objectClass");
        }

        public void LoadOperations()
        {
            // Clearing first means repeated calls do not duplicate panels.
            View.MainOperationsPanel.ClearControls();
            View.OtherOperationsRollupButton.OperationPanels.Clear();

            ReadOnlyCollection<DirectoryObjectAdditionalOperationInfo> operationInfoItems =
                DirectoryObjectOperationManager.GetInstance(View.Context)
                    .GetAdditionalOperations(View.TargetObject.ObjectType);

            ReadOnlyCollection<CustomCommandInfo> customCommands =
                CustomCommandInfo.FetchCustomCommands(View.TargetObject.ObjectType, View.Context);

            // Configuration entries for custom commands, keyed by command Guid, so each command
            // can be matched with its display settings.
            Dictionary<Guid, DirectoryObjectAdditionalOperationInfo> 
                customCommandsOperationInfoItems = ExtractCustomCommandsOperationInfoItems(operationInfoItems);

            foreach (CustomCommandInfo customCommand in customCommands)
            {
                Guid id;

                try
                {
                    // Any exception while parsing the id skips the command instead of failing the
                    // whole list.
                    id = new Guid(customCommand.Id);
                }
                catch (Exception)
                {
                    continue;
                }

                DirectoryObjectAdditionalOperationInfo operationInfo = null;

                // A command with no configuration entry is still shown; only a configured entry
                // with Enabled false hides it.
                if (customCommandsOperationInfoItems.ContainsKey(id))
                {
                    operationInfo = customCommandsOperationInfoItems[id];

                    if (!operationInfo.Enabled)
                    {
                        continue;
                    }
                }

                var panel = (ICustomCommandOperationPanel)View.CreateOperationPanel(
                    "custom");

                panel.TargetObject = View.TargetObject;
                panel.CustomCommandInfo = customCommand;

                // Main placement needs a configuration entry with DisplayInOther false; an
                // unconfigured command goes to the rollup.
                if (operationInfo != null && !operationInfo.DisplayInOther)
                {
                    View.MainOperationsPanel.AddControl(panel);
                }
                else
                {
                    View.OtherOperationsRollupButton.OperationPanels.Add(panel);
                }
            }

            foreach (DirectoryObjectAdditionalOperationInfo operationInfo in operationInfoItems)
            {
                // Custom command entries were handled in the first loop, so skipping them here
                // avoids a second panel per command.
                if (OperationNames.IsCustomCommandName(operationInfo.Name) || !operationInfo.Enabled)
                {
                    continue;
                }

                IAdditionalOperationPanel panel =
                    View.CreateOperationPanel(operationInfo.Name);

                panel.TargetObject = View.TargetObject;
                panel.ConfigurationParameters = operationInfo.ConfigurationParameters;

                if (operationInfo.DisplayInOther)
                {
                    View.OtherOperationsRollupButton.OperationPanels.Add(panel);
                }
                else
                {
                    View.MainOperationsPanel.AddControl(panel);
                }
            }

            // Added on every call regardless of configuration, always in the rollup.
            var addToBasketOperationPanel = View.CreateOperationPanel("AddToBasket");

            addToBasketOperationPanel.TargetObject = View.TargetObject;

            View.OtherOperationsRollupButton.OperationPanels.Add(addToBasketOperationPanel);
        }

        private static Dictionary<Guid, DirectoryObjectAdditionalOperationInfo> ExtractCustomCommandsOperationInfoItems(
            ReadOnlyCollection<DirectoryObjectAdditionalOperationInfo> allOperationInfoItems)
        {
            var result = new Dictionary<Guid, DirectoryObjectAdditionalOperationInfo>();

            Guid id;

            foreach (DirectoryObjectAdditionalOperationInfo operationInfo in allOperationInfoItems)
            {
                if (OperationNames.IsCustomCommandName(operationInfo.Name, out id))
                {
                    // If several entries map to the same Guid, the first one is kept.
                    if (!result.ContainsKey(id))
                    {
                        result.Add(id, operationInfo);
                    }
                }
            }

            return result;
        }

        private void View_PreRender(object sender, EventArgs e)
        {
            // The loop has no break, but the result only depends on whether any panel is visible.
            bool allOperationsIsInvisible = true;

            foreach (IOperationPanel panel in View.OtherOperationsRollupButton.OperationPanels)
            {
                if (panel.Visible)
                {
                    allOperationsIsInvisible = false;
                }
            }

            if (allOperationsIsInvisible)
            {
                // Visibility is only ever turned off here; this handler never makes the container
                // visible again.
                View.OtherOperationsRollupButtonPanel.Visible = false;
            }
        }
    }
}
