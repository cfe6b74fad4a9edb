/*
 * Converts the Web UI configuration read through the Adm interop interfaces into the program's own
 * settings objects: Exchange operations, management form views, actions, browsing options, home
 * page charts and home page content. Most methods read a Count from an interop collection, fetch
 * each item by index with GetItem, convert it and pass the resulting array to a settings
 * constructor. State shared between methods is the Context converters, the reportConvert and
 * configurationQueriesWrapper fields, and a lazily cached reportQueries field.
 * CreateCustomCommandInfoWrappers builds a lookup by command Id, which CreateActionsSettings
 * passes down to GetWebUIAction so that actions pointing to unknown custom commands are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Browsing;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange;
using Daldalio.Adaxes.Web.Common.Configuration.HomePage;
using Daldalio.Adaxes.Web.Common.Configuration.Operations;
using Daldalio.Adaxes.Web.Common.Configuration.Sections;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Reports;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	public partial class AdmWebUITypeConfigurationWrapper : AdmWebUIConfigurationWrapper, IAdmWebUITypeConfigurationWrapper
	{
		/// <summary>
		/// Builds the configuration for one Exchange task operation type from the single shared
		/// IAdmWebUIExchangeTasksOperation. Each case enables the operation only when both the
		/// master Enabled flag and that operation's own flag are true. When no priority is passed,
		/// the defaults are Create 10, Move 20, Delete 30, Establish 40, Establish on group 50,
		/// Delete e-mail 60 and Edit properties 10.
		/// </summary>
		private OperationConfiguration CreateNotPersistedWebUIOperation(ADM_WEBUI_OPERATION_TYPE_ENUM operationType, int? groupIndex, int? orderPriority, IAdmWebUIExchangeTasksOperation admExchangeTaskOperation)
		{
			// After this line groupIndex is never null, though it keeps type int?; a null value
			// becomes 0 and a value of 3 stays 3.
			groupIndex = groupIndex.GetValueOrDefault();
			// Both customization lists are built before the switch, so they are also built for
			// types that end in the default case and are then discarded.
			var customizationItems = CreateOperationObjectViewCustomizationItems(admExchangeTaskOperation);
			var customizationGridViewItems = CreateOperationGridViewCustomizationItems(admExchangeTaskOperation);

			switch (operationType)
			{
				case ADM_WEBUI_OPERATION_TYPE_ENUM.WUOID_CreateMailboxFromTemplate:
					// Default value for Create and Move mailbox operations
					orderPriority = orderPriority ?? 10;
					// Only the create-mailbox part of the shared operation feeds this
					// configuration.
					var createExchangeMailboxSettings = CreateCreateExchangeMailboxSettings(admExchangeTaskOperation.CreateMailboxSettings);
					return new CreateMailboxOperationConfiguration(admExchangeTaskOperation.Enabled && admExchangeTaskOperation.CreateMailboxEnabled,
						customizationItems, customizationGridViewItems, groupIndex, orderPriority, createExchangeMailboxSettings);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.WUOID_MoveMailboxFromTemplate:
					// Default value for Create and Move mailbox operations
					orderPriority = orderPriority ?? 20;
					var moveExchangeMailboxSettings = CreateMoveExchangeMailboxSettings(admExchangeTaskOperation.MoveMailboxSettings);
					return new MoveMailboxOperationConfiguration(admExchangeTaskOperation.Enabled && admExchangeTaskOperation.MoveMailboxEnabled,
						customizationItems, customizationGridViewItems, groupIndex, orderPriority, moveExchangeMailboxSettings);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.WUOID_DeleteMailbox:
					// With no priority given, this yields 30; a caller-supplied value such as 5 is
					// kept unchanged.
					orderPriority = orderPriority ?? 30;
					// If Enabled is true but DeleteMailboxEnabled is false, the result is false
					// and the operation is created disabled, not left out.
					var deleteMailboxEnabled = admExchangeTaskOperation.Enabled && admExchangeTaskOperation.DeleteMailboxEnabled;
					return new SimpleOperationConfiguration(ADM_WEBUI_OPERATION_TYPE_ENUM.WUOID_DeleteMailbox, deleteMailboxEnabled,
						customizationItems, customizationGridViewItems, groupIndex, orderPriority);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.WUOID_DeleteEMailAddress:
					orderPriority = orderPriority ?? 60;
					var deleteEmailAddressEnabled = admExchangeTaskOperation.Enabled && admExchangeTaskOperation.DeleteEMailAddressEnabled;
					return new SimpleOperationConfiguration(ADM_WEBUI_OPERATION_TYPE_ENUM.WUOID_DeleteEMailAddress, deleteEmailAddressEnabled,
						customizationItems, customizationGridViewItems, groupIndex, orderPriority);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.WUOID_EstablishEMailAddress:
					orderPriority = orderPriority ?? 40;
					var establishEmailAddressOnUserOrOuEnabled = admExchangeTaskOperation.Enabled && admExchangeTaskOperation.EstablishEMailAddressEnabled;
					return new SimpleOperationConfiguration(ADM_WEBUI_OPERATION_TYPE_ENUM.WUOID_EstablishEMailAddress, establishEmailAddressOnUserOrOuEnabled,
						customizationItems, customizationGridViewItems, groupIndex, orderPriority);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.WUOID_EstablishEMailAddressOnGroup:
					orderPriority = orderPriority ?? 50;
					var establishEmailAddressOnGroupEnabled = admExchangeTaskOperation.Enabled && admExchangeTaskOperation.EstablishEMailAddressOnGroupEnabled;
					return new SimpleOperationConfiguration(ADM_WEBUI_OPERATION_TYPE_ENUM.WUOID_EstablishEMailAddressOnGroup, establishEmailAddressOnGroupEnabled,
						customizationItems, customizationGridViewItems, groupIndex, orderPriority);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.WUOID_EditExchangeProperties:
					orderPriority = orderPriority ?? 10;
					// Adds one entry per default recipient type, with the capacity preset to that
					// count. Each entry is marked enabled, and its properties come from the same
					// EditExchangePropertiesSettings, filtered by that recipient type.
					var recipientSettings = new List<ExchangePropertiesSettingsRecipientType>(defaultEditExchangePropertiesRecipientTypes.Length);
					foreach (var rType in defaultEditExchangePropertiesRecipientTypes)
					{
						var exchangeProperties = CreateExchangeProperties(admExchangeTaskOperation.EditExchangePropertiesSettings, rType);
						recipientSettings.Add(CreateExchangeSettingsRecipientType(true, rType, exchangeProperties));
					}
					return new EditExchangePropertiesOperationConfiguration(admExchangeTaskOperation.Enabled && admExchangeTaskOperation.EditExchangePropertiesEnabled,
						customizationItems, customizationGridViewItems, groupIndex, orderPriority, recipientSettings.ToArray());
				default:
					// Any other operation type gives null, so callers must expect a null result.
					return null;
			}
		}

		/// <summary>
		/// Produces one ObjectTypeConfiguration per object type, in collection order, each with its
		/// details, create, modify and rename views converted separately. An empty collection gives
		/// an empty array.
		/// </summary>
		private ManagementFormsViewsSettings CreateManagementFormsViewsSettings(IAdmWebUIManagementFormsViewsSettings admSettings)
		{
			var objTypeCollection = admSettings.ObjectTypes;
			var itemCount = objTypeCollection.Count;
			var objTypeSettings = new ObjectTypeConfiguration[itemCount];

			for (var i = 0; i < itemCount; ++i)
			{
				var objType = objTypeCollection.GetItem(i);
				var detailsView = CreateDirectoryObjectView(objType.DetailsView);
				var createView = CreateDirectoryObjectView(objType.CreateView);
				var modifyView = CreateDirectoryObjectView(objType.ModifyView);
				var renameView = CreateDirectoryObjectView(objType.RenameView);

				objTypeSettings[i] = new ObjectTypeConfiguration(objType.ObjectType, detailsView, createView, modifyView, renameView);
			}

			return new ManagementFormsViewsSettings(objTypeSettings);
		}

		/// <summary>
		/// Converts every action group, but only those actions that GetWebUIAction can resolve. The
		/// resulting actions array can therefore be shorter than the source collection.
		/// </summary>
		private ActionsSettings CreateActionsSettings(IAdmWebUIActionsSettings admSettings, Dictionary<Guid, AdmCustomCommandInfoWrapper> customCommandInfoWrappers)
		{
			// Groups

			var groupsCollection = admSettings.Groups;
			var groupsCount = groupsCollection.Count;
			var groups = new ActionGroup[groupsCount];

			for (var i = 0; i < groupsCount; ++i)
			{
				// The same custom command lookup is passed to groups so that group contents
				// resolve against the same set of commands.
				groups[i] = CreateActionGroup(groupsCollection.GetItem(i), customCommandInfoWrappers);
			}

			// Action buttons

			var actionsCollection = admSettings.Actions;
			var actionsCount = actionsCollection.Count;
			var actions = new List<WebUIAction>();

			for (var i = 0; i < actionsCount; ++i)
			{
			    // A null result means a custom command action whose command Id is not in the
			    // lookup; it is skipped.
			    var wuiAction = GetWebUIAction(actionsCollection.GetItem(i), customCommandInfoWrappers);
			    if (wuiAction != null)
			    {
                    actions.Add(wuiAction);
			    }
			}

			// MyApprovalsRequestsSettings

			var admMyApprovalsRequestsSettings = (IAdmWebUIMyApprovalsRequestsSettings2)admSettings.MyApprovalsRequestsSettings;

			var myApprovalsRequestsSettings = new MyApprovalsRequestsSettings(
				admMyApprovalsRequestsSettings.MyApprovalsShowEnabled,
				admMyApprovalsRequestsSettings.MyApprovalsHideEmptyEnabled,
				admMyApprovalsRequestsSettings.MyRequestsShowEnabled,
				admMyApprovalsRequestsSettings.MyRequestsHideEmptyEnabled,
				admMyApprovalsRequestsSettings.MyRequestsShowOnTopEnabled,
				admMyApprovalsRequestsSettings.MyRequestsEnsureVisibleEnabled,
			    admMyApprovalsRequestsSettings.MyRequestsDoNotDisplayOnSlidingPaneEnabled
			    );

			// ToArray on the groups array returns a new copy of that array.
			return new ActionsSettings(actions.ToArray(), groups.ToArray(), myApprovalsRequestsSettings);
		}

		/// <summary>
		/// Static because it uses only its argument. ObjectTypes here is a plain array, so it reads
		/// Length and indexes directly instead of calling Count and GetItem.
		/// </summary>
		private static BrowsingFilterOptionsSettings CreateBrowsingFilterOptionsSettings(IAdmWebUIBrowsingFilterOptionsSettings admSettings)
		{
			var objTypeArray = admSettings.ObjectTypes;
			var objTypeCount = objTypeArray.Length;
			var objTypeSettings = new BrowsingObjectTypeSettings[objTypeCount];

			for (var i = 0; i < objTypeCount; ++i)
			{
				var objType = objTypeArray[i];
				// Only the type name, container flag and icon index are carried over, in the same
				// order.
				objTypeSettings[i] = new BrowsingObjectTypeSettings(objType.ObjectType, objType.IsContainer, objType.IconIndex);
			}

			return new BrowsingFilterOptionsSettings(objTypeSettings, admSettings.FilterEnabled, admSettings.Filter);
		}

		/// <summary>
		/// Converts each chart in order. Missing raw report arguments are replaced by a default
		/// ReportArguments rather than left null.
		/// </summary>
		private HomePageChartsSettings CreateHomepageChartsSettings(IAdmWebUIHomePageChartsSettings admSettings)
		{
			var chartItemCollection = admSettings.Charts;
			var itemCount = chartItemCollection.Count;
			var chartSettings = new HomePageChartItem[itemCount];

			for (var i = 0; i < itemCount; ++i)
			{
				var chartItem = chartItemCollection.GetItem(i);
				var rawReportArguments = chartItem.ReportArguments;
                ReportArguments reportArguments;
			    if (rawReportArguments != null)
			    {
			        reportArguments = reportConvert.FromRawArguments(rawReportArguments, true);
			    }
			    else
			    {
			        // This default matches the one in the report content item overload, so charts
			        // and report content items get the same arguments when none are stored.
			        reportArguments = new ReportArguments(null, null, null, false, true);
			    }

                Guid reportId;
                // The result of TryParse is ignored. An unparseable or null ReportId leaves
                // reportId as Guid.Empty, and the chart is still created.
                Guid.TryParse(chartItem.ReportId, out reportId);

				chartSettings[i] = new HomePageChartItem(chartItem.Id, chartItem.Title, reportId, chartItem.Enabled, reportArguments, chartItem.ForceUseTotalCountChart);
			}

			return new HomePageChartsSettings(admSettings.Enabled, chartSettings);
		}

		private BrowsingNavigationSettings CreateBrowsingNavigationSettings(IAdmWebUIBrowsingNavigationSettings admSettings)
		{
			// The stored top-level node goes through Context.AdsiConvert before use. All other
			// values are copied straight across.
			var admTopLevelNode = Context.AdsiConvert.ToDirectoryObjectReference(admSettings.TopLevelNode);

			return new BrowsingNavigationSettings(
				admSettings.BrowseDialogEnabled, 
                admSettings.BrowseDialogInADSearchEnabled,
                admSettings.BrowseDialogInSelectObjectEnabled,
                admSettings.BrowseDialogInMainMenuEnabled,
                admSettings.BrowseDialogInMainMenuDisplayADNodeEnabled,
                admSettings.BrowseDialogInMainMenuDisplayBUNodeEnabled, 
			    admTopLevelNode,
                admSettings.ADPathsEnabled,
                admSettings.ADPathsInObjectViewEnabled,
                admSettings.ADPathsInMouseoverHintEnabled,
                admSettings.ADPathsInAutocompleteItemsEnabled
			);
		}

		/// <summary>
		/// Keeps the source order and skips null results from the dispatcher, so the output array
		/// can be shorter than ContentItems.
		/// </summary>
		private HomePageContentSettings CreateHomePageContentSettings(IAdmWebUIHomePageContentSettings admSettings)
		{
			var collection = admSettings.ContentItems;
			var count = collection.Count;

			var result = new List<HomePageContentItem>();
			for (var i = 0; i < count; ++i)
			{
				var item = CreateWebUIContentItem(collection.GetItem(i));
				if (item != null)
				{
					result.Add(item);
				}
			}
			return new HomePageContentSettings(result.ToArray());
		}

		/// <summary>
		/// Picks a converter by ContentType. The cast to the matching interface selects the
		/// overload at compile time, and it throws InvalidCastException if an item reports a type
		/// whose interface it does not implement. Unrecognized types become
		/// UnknownHomePageContentItem, which keeps the Id, Title and Enabled values, so the item is
		/// not lost.
		/// </summary>
		private HomePageContentItem CreateWebUIContentItem(IAdmWebUIHomePageContentItem admContentItem)
		{
			switch (admContentItem.ContentType)
			{
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.WUHCT_ActiveDirectory:
					return CreateWebUIContentItem((IAdmWebUIActiveDirectoryHomePageContentItem)admContentItem);
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.WUHCT_BusinessUnits:
					return CreateWebUIContentItem((IAdmWebUIBusinessUnitsHomePageContentItem)admContentItem);
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.WUHCT_Report:
					return CreateWebUIContentItem((IAdmWebUIReportHomePageContentItem)admContentItem);
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.WUHCT_ManagedDomains:
					return CreateWebUIContentItem((IAdmWebUIManagedDomainsHomePageContentItem)admContentItem);
                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.WUHCT_MyTeam:
					return CreateWebUIContentItem((IAdmWebUIMyTeamHomePageContentItem)admContentItem);
                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.WUHCT_MyDepartment:
					return CreateWebUIContentItem((IAdmWebUIMyDepartmentHomePageContentItem)admContentItem);
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.WUHCT_MyManagedObjects:
					return CreateWebUIContentItem((IAdmWebUIMyManagedObjectsHomePageContentItem)admContentItem);
				default:
					return new UnknownHomePageContentItem(admContentItem.Id, admContentItem.Title, admContentItem.Enabled);
			}
		}

		/// <summary>
		/// Uses the same rules as chart items: missing arguments get the default ReportArguments,
		/// and an unparseable ReportId becomes Guid.Empty.
		/// </summary>
		private HomePageContentItem CreateWebUIContentItem(IAdmWebUIReportHomePageContentItem admContentItem)
		{
			var rawArgs = admContentItem.ReportArguments;
		    ReportArguments reportArguments;
		    if (rawArgs != null)
		    {
                reportArguments = reportConvert.FromRawArguments(rawArgs, true);
		    }
		    else
		    {
                reportArguments = new ReportArguments(null, null, null, false, true);
		    }

		    Guid reportId;
		    Guid.TryParse(admContentItem.ReportId, out reportId);

            return new ReportHomePageContentItem(admContentItem.Id, admContentItem.Title, admContentItem.Enabled, reportId, reportArguments);
		}

		private HomePageContentItem CreateWebUIContentItem(IAdmWebUIBusinessUnitsHomePageContentItem admContentItem)
		{
			// Of the simple content items, only business units also carries a PageSize.
			return new BusinessUnitsHomePageContentItem(admContentItem.Id, admContentItem.Title, admContentItem.Enabled, admContentItem.PageSize);
		}

		private HomePageContentItem CreateWebUIContentItem(IAdmWebUIManagedDomainsHomePageContentItem admContentItem)
		{
			return new ManagedDomainsHomePageContentItem(admContentItem.Id, admContentItem.Title, admContentItem.Enabled);
		}

		private HomePageContentItem CreateWebUIContentItem(IAdmWebUIMyTeamHomePageContentItem admContentItem)
		{
			return new MyTeamHomePageContentItem(admContentItem.Id, admContentItem.Title, admContentItem.Enabled);
		}

		private HomePageContentItem CreateWebUIContentItem(IAdmWebUIMyDepartmentHomePageContentItem admContentItem)
		{
			return new MyDepartmentHomePageContentItem(admContentItem.Id, admContentItem.Title, admContentItem.Enabled);
		}

		private HomePageContentItem CreateWebUIContentItem(IAdmWebUIMyManagedObjectsHomePageContentItem admContentItem)
		{
			return new MyManagedObjectsHomePageContentItem(admContentItem.Id, admContentItem.Title, admContentItem.Enabled);
		}

		/// <summary>
		/// Converts each configured directory object item in order and keeps the item's PageSize.
		/// </summary>
		private HomePageContentItem CreateWebUIContentItem(IAdmWebUIActiveDirectoryHomePageContentItem admContentItem)
		{
			var items = admContentItem.Items;
			var count = items.Count;
			var itemSettings = new ActiveDirectoryObjectItem[count];

			for (var i = 0; i < count; ++i)
			{
				// Each item's object reference is converted through Context.AdsiConvert, and its
				// scope is kept unchanged.
				itemSettings[i] = CreatActiveDirectoryObjectItem(items.GetItem(i));
			}

			return new ActiveDirectoryHomePageContentItem(admContentItem.Id, admContentItem.Title, admContentItem.Enabled, itemSettings, admContentItem.PageSize);
		}

		private ActiveDirectoryObjectItem CreatActiveDirectoryObjectItem(IAdmWebUIActiveDirectoryObjectItem admItem)
		{
			var objectReference = Context.AdsiConvert.ToDirectoryObjectReference(admItem.ObjectReference);
			var scope = admItem.Scope;

			return new ActiveDirectoryObjectItem(objectReference, scope);
		}

		/// <summary>
		/// On the first call, fetches the well-known report root from the object provider and
		/// caches it in reportQueries. Later calls reuse the cached object for every report lookup.
		/// </summary>
		private IAdmReportWrapper GetReport(Guid reportId)
		{
			if (reportQueries == null)
			{
				reportQueries = (IReportQueries)Context.ObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.ReportRoot);
			}
			return reportQueries.GetReport(reportId);
		}

	    /// <summary>
	    /// Builds a lookup of custom command wrappers keyed by command Id. When two wrappers share
	    /// an Id, the first one wins and later ones are ignored. The capacity is preset to the
	    /// number of wrappers returned.
	    /// </summary>
	    private Dictionary<Guid, AdmCustomCommandInfoWrapper> CreateCustomCommandInfoWrappers()
	    {
	        var customWrappers = configurationQueriesWrapper.GetCustomCommandsInfo(false);
	        var customWrappersLength = customWrappers.Length;
	        var dictionary = new Dictionary<Guid, AdmCustomCommandInfoWrapper>(customWrappersLength);

	        foreach (var wrapper in customWrappers)
	        {
	            var info = wrapper.GetCustomCommandInfo();
	            if (!dictionary.ContainsKey(info.Id))
	            {
	                dictionary.Add(info.Id, wrapper);
	            }
	        }

	        return dictionary;
	    }

        /// <summary>
        /// The id is parsed with the Guid constructor, not TryParse, so a malformed string throws
        /// FormatException and a null one throws ArgumentNullException. A well-formed Id that is
        /// missing from the lookup returns null.
        /// </summary>
        private AdmCustomCommandInfoWrapper GetCustomCommandInfoWrapper(string id, Dictionary<Guid, AdmCustomCommandInfoWrapper> customCommandInfoWrappers)
        {
            var guid = new Guid(id);

            AdmCustomCommandInfoWrapper customCommandInfoWrapper;
            customCommandInfoWrappers.TryGetValue(guid, out customCommandInfoWrapper);

            return customCommandInfoWrapper;
        }

        /// <summary>
        /// Custom command actions are detected with an as cast first, because they also implement
        /// IAdmWebUIAction. Such an action is resolved through the lookup and gives null when its
        /// command is unknown. All other actions go to the general CreateWebUIAction overload.
        /// </summary>
        private WebUIAction GetWebUIAction(IAdmWebUIAction admAction, Dictionary<Guid, AdmCustomCommandInfoWrapper> customCommandInfoWrappers)
	    {
            // Custom commands

            var customCommandAction = admAction as IAdmWebUICustomCommandAction;
            if (customCommandAction != null)
            {
                var wrapper = GetCustomCommandInfoWrapper(customCommandAction.CustomCommandId, customCommandInfoWrappers);
                if (wrapper == null)
                {
                    return null;
                }
                // Passes the resolved wrapper with the action so the built action can use that
                // command's information.
                return CreateWebUIAction(customCommandAction, wrapper);
            }

            return CreateWebUIAction(admAction);
	    }
	}
}
