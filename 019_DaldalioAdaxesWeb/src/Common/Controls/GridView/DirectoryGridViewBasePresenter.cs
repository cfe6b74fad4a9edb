/*
 * Configures a directory grid view from the DirectoryGridView configuration section and adapts it
 * to the page that hosts it. The view's Usage picks the key under which grid state is persisted.
 * Usage also selects the per-page override elements for columns and operations, which take
 * precedence over the general settings. ConfigureControl builds the columns, then the row
 * operations, then the photo settings. Operations come in a fixed order: custom commands fetched
 * from the service first, then the configured built-in operations, then the optional Add to Basket
 * action.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    /// <summary>
    /// Represents the presenter of the <see cref="IDirectoryGridViewBase"/> view.
    /// </summary>
    public abstract class DirectoryGridViewBasePresenter
        : GridViewPresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryGridViewBasePresenter"/> class.
        /// </summary>
        /// <param name="view">The view of the presenter.</param>
        protected DirectoryGridViewBasePresenter(IDirectoryGridViewBase view)
            : base(view)
        {
        }

        protected override GridViewElement ConfigElement
        {
            get { return WebInterfaceSection.ReadOnlyInstance.DirectoryGridView; }
        }

        protected override string PersistDataKey
        {
            get
            {
                // Each known usage maps to its own key, so pages keep separate stored grid state.
                // Unspecified falls back to the base key, and any other value uses its enum name
                // as the key.
                DirectoryGridViewUsage usage = ((IDirectoryGridViewBase)View).Usage;
                switch (usage)
                {
                    case DirectoryGridViewUsage.BrowseActiveDirectory:
                        return "BrowseDirectory";
                    case DirectoryGridViewUsage.SearchComponent:
                        return "Search";
                    case DirectoryGridViewUsage.ReportsComponent:
                        return "Reports";
                    case DirectoryGridViewUsage.FavoritesComponent:
                        return "Favorites";
                    case DirectoryGridViewUsage.BasketComponent:
                        return "Basket";
                    case DirectoryGridViewUsage.Unspecified:
                        return base.PersistDataKey;
                    default:
                        return usage.ToString();
                }
            }
        }


        /// <summary>
        /// Configures a <see cref="DirectoryGridView"/> control based on its configuration element.
        /// </summary>
        /// <param name="configElement">The configuration element.</param>
        protected override void ConfigureControl(GridViewElement configElement)
        {
            // The base settings are applied first, and the directory-specific part is skipped when
            // no element is given.
            base.ConfigureControl(configElement);

            if (configElement != null)
            {
                // The element must be a DirectoryGridViewElement, as ConfigElement returns; any
                // other GridViewElement makes this cast throw.
                DirectoryGridViewElement element = (DirectoryGridViewElement)configElement;
                ConfigureGridViewColumns(element.Columns);
                ConfigureGridViewOperations(element.Operations);
                ConfigureGridDisplayPhotos(element.UserPhotos);
            }
        }

        private void ConfigureGridViewColumns(DirectoryGridViewColumnElementCollection columnElements)
        {
            IDirectoryGridViewBase view = (IDirectoryGridViewBase)View;

            // Columns are added in configuration order, one for each element that is not excluded.
            foreach (DirectoryGridViewColumnElement element in columnElements)
            {
                DirectoryGridViewColumnOverrideElement overrideElement = null;
                // Overrides are looked up only for a specific usage. With Unspecified, the general
                // element alone decides.
                if (view.Usage != DirectoryGridViewUsage.Unspecified)
                {
                    overrideElement = element.Overrides.Get(view.Usage);
                }
                // When an override exists, it alone decides exclusion. A column excluded in
                // general but not in this page's override is still shown, and its settings then
                // come from the override element.
                if (overrideElement != null)
                {
                    // If this column is explicitly removed (excluded) for this page
                    // in a page specific section (see Overrides section of the GridView element), skip it then.
                    if (overrideElement.Excluded) continue;
                }

                else
                {
                    // If this column is explicitly removed (excluded) for all pages
                    // skip it then also. But anyway the page specific remove rule has a higher precedence.
                    if (element.Excluded) continue;
                }

                IGridViewColumn column = view.CreateDirectoryPropertyColumn(element.PropertyName);
                if (overrideElement != null)
                {
                    ConfigureGridViewColumn(column, overrideElement);
                }
                else
                {
                    ConfigureGridViewColumn(column, element);
                }
                View.Columns.Add(column);
            }
        }

        private static void ConfigureGridViewColumn(IGridViewColumn column,
            GridViewColumnBaseElement configElement)
        {
            column.IsSelective = configElement.IsSelective;
            // A width weight of 0 means none is configured, so the column keeps the weight it was
            // created with.
            if (configElement.WidthWeight != 0)
            {
                column.WidthWeight = configElement.WidthWeight;
            }
            // A title is set only when a resource key is given; otherwise the column keeps the
            // title it was created with.
            if (!string.IsNullOrEmpty(configElement.TitleResourceKey))
            {
                column.Title = GlobalResourceRetriever.Instance.GetResource(
                    configElement.TitleResourceKey);
            }
            // Visibility is always overwritten, so VisibleByDefault sets the initial state.
            column.Visible = configElement.VisibleByDefault;
        }

        private void ConfigureGridViewOperations(DirectoryGridViewOperationElementCollection operationElements)
        {
            IDirectoryGridViewBase view = (IDirectoryGridViewBase)View;

            // Custom commands come from the service, not from configuration. Every command whose
            // Id is a GUID gets an operation, and configuration only adjusts the ones with a
            // matching element.
            var customCommandInfos = CustomCommandInfo.FetchCustomCommands(View.Context);
            var commandElements = ExtractCustomCommandsConfigElements(operationElements);
            foreach (var customCommandInfo in customCommandInfos)
            {
                Guid customScriptGuid;
                try
                {
                    // An Id that is not a GUID makes the constructor throw, and that command is
                    // skipped.
                    customScriptGuid = new Guid(customCommandInfo.Id);
                }
                catch (Exception)
                {
                    continue; //to next cycle iteration (do not add this operation). 
                }

                DirectoryGridViewOperationElement operationConfigElement = null;
                if (commandElements.ContainsKey(customScriptGuid))
                {
                    operationConfigElement = commandElements[customScriptGuid];
                }
                IGridViewSelectedRowOperation operation = CreateCustomCommandOperation(customCommandInfo, operationConfigElement);
                view.SelectedRowOperations.Add(operation);
            }

            foreach (DirectoryGridViewOperationElement element in operationElements)
            {
                string operationName = element.OperationName;
                // Custom command elements were already applied above. Skipping them here avoids a
                // second operation for the same command, and an element for a command the service
                // did not return adds nothing.
                if (OperationNames.IsCustomCommandName(operationName))
                {
                    continue;  //we already have instantiate all custom scripts operations in the code block above.
                }

                IGridViewSelectedRowOperation operation = view.CreateSelectedRowOperation(operationName);
                ConfigureGridViewOperation(operation, element, view.Usage);
                view.SelectedRowOperations.Add(operation);
            }

            // Add to Basket is appended last, always under More actions, with a fixed title
            // instead of one from configuration.
            if (view.IncludeAddToBasketOperation)
            {
                IGridViewSelectedRowOperation addToBasketOperation = view.CreateSelectedRowOperation("AddToBasket");
                addToBasketOperation.DisplayedInMoreActions = true;
                addToBasketOperation.Title = Resources.Strings.AddToBasket;
                view.SelectedRowOperations.Add(addToBasketOperation);
            }
        }

        /// <summary>
        /// Collects custom commands configuration elements into a dictionary. Custom scripts guid is used the key.
        /// </summary>
        /// <param name="operationElements">Configuration element, that contains all operations.</param>
        private static IDictionary<Guid, DirectoryGridViewOperationElement> ExtractCustomCommandsConfigElements(DirectoryGridViewOperationElementCollection operationElements)
        {
            IDictionary<Guid,DirectoryGridViewOperationElement> result = new Dictionary<Guid, DirectoryGridViewOperationElement>();

            Guid customScriptsGuid;
            foreach (DirectoryGridViewOperationElement element in operationElements)
            {
                // Elements that are not custom commands are ignored. For custom commands, the GUID
                // is taken from the operation name.
                if (!OperationNames.IsCustomCommandName(element.OperationName, out customScriptsGuid))
                {
                    continue;//next iteration
                }
                
                // When two elements name the same GUID, the first one in configuration order wins.
                if (result.ContainsKey(customScriptsGuid))
                {
                    continue; //next iteration
                }

                result.Add(customScriptsGuid,element);
            }
            return result;
        }

        private IGridViewSelectedRowOperation CreateCustomCommandOperation(CustomCommandInfo customCommandInfo,
            DirectoryGridViewOperationElement operationConfigElement)
        {
            IDirectoryGridViewBase view = (IDirectoryGridViewBase)View;
            // Every custom command uses the same "custom" operation type and is told apart by the
            // info passed to Init.
            IGridViewSelectedRowOperation operation = view.CreateSelectedRowOperation("custom");
            operation.Init(customCommandInfo);
            if (operationConfigElement != null)
            {
                // In case when custom command is configured in Behavior.config
                ConfigureGridViewOperation(operation, operationConfigElement, view.Usage);
            }
            else
            {
                // In case when custom command is not configured in Behavior.config
                // All custom operations are visible in dropdown-list "More actions" by default. 
                operation.Visible = true;
                operation.DisplayedInMoreActions = true;
            }
            return operation;
        }

        private static void ConfigureGridViewOperation(IGridViewSelectedRowOperation operation,
            DirectoryGridViewOperationElement operationElement, DirectoryGridViewUsage directoryGridViewUsage)
        {
            DirectoryGridViewOperationOverrideElement overrideElement = null;
            // When this usage has an override, visibility and placement come from it, while
            // parameters always come from the general element.
            if (directoryGridViewUsage != DirectoryGridViewUsage.Unspecified)
            {
                overrideElement = operationElement.Overrides
                    .Get(directoryGridViewUsage);
            }

            DirectoryGridViewOperationBaseElement settingsSource;
            if (overrideElement != null)
            {
                settingsSource = overrideElement;
            }
            else
            {
                settingsSource = operationElement;
            }

            string title = GetOperationTitle(operationElement, overrideElement);
            // An empty title leaves the operation's current title unchanged.
            if (!string.IsNullOrEmpty(title))
            {
                operation.Title = title;
            }
            // Both flags must be true. For example, general Visible=false with override
            // Visible=true still hides the operation.
            operation.Visible = settingsSource.Visible && operationElement.Visible;
            operation.DisplayedInMoreActions = settingsSource.DisplayedInMoreActions;
            operation.ConfigurationParameters = operationElement.Parameters;
        }

        private static string GetOperationTitle(DirectoryGridViewOperationElement operationElement,
            DirectoryGridViewOperationOverrideElement overrideElement)
        {
            // The title starts as the display name for the operation name. A custom display name
            // replaces it, and the override's custom name takes precedence over the general one.
            string title = OperationNames.GetOperationDisplayName(operationElement.OperationName);

            string featureOverride = null;
            // If the override's custom name is present but resolves to an empty string, the
            // default display name is kept and the general element's custom name is not consulted.
            if (overrideElement != null && overrideElement.CustomDisplayName != null
                && overrideElement.CustomDisplayName.ElementInformation.IsPresent)
            {
                featureOverride = ConfigurationHelper.GetResourceString(overrideElement.CustomDisplayName);
            }
            else if (operationElement.CustomDisplayName != null
                && operationElement.CustomDisplayName.ElementInformation.IsPresent)
            {
                featureOverride = ConfigurationHelper.GetResourceString(operationElement.CustomDisplayName);
            }
            if (!string.IsNullOrEmpty(featureOverride))
            {
                title = featureOverride;
            }

            return title;
        }

        private void ConfigureGridDisplayPhotos(UserPhotosElement userPhotos)
        {
            IDirectoryGridViewBase view = (IDirectoryGridViewBase)View;
            // Width and height are copied only when photos are enabled; otherwise the view's photo
            // size is left as it was.
            if (userPhotos.Enabled)
            {
                view.DisplayPhotoInsteadIcon = true;
                view.PhotoWidth = userPhotos.Width;
                view.PhotoHeight = userPhotos.Height;
            }
            else
            {
                view.DisplayPhotoInsteadIcon = false;
            }
        }
    }
}
