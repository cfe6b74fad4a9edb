/*
 * Copies the editable settings of a Web UI type configuration from a
 * WebUITypeConfigurationParameters object onto the directory-side IAdmWebUITypeConfiguration held
 * in AdmTop. WriteConfigurationParameters lets the base class write its shared part, then calls
 * one writer per settings section in a fixed order. In the section writers shown here, a null
 * section in the parameters leaves that section untouched; otherwise the writer reads the section
 * object, sets its fields and assigns it back to the configuration. Home page content items,
 * charts and forms/views object types are rebuilt: existing entries are indexed before the
 * collection is cleared, so matching entries can be reused or consulted while the list is refilled
 * in parameter order. Report arguments are converted against each report's configuration, and a
 * report that cannot be found leaves its arguments as they were.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;
using Daldalio.Adaxes.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.Search;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Browsing;
using Daldalio.Adaxes.Web.Common.Configuration.HomePage;
using Daldalio.Adaxes.Web.Common.Configuration.Search;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Reports;
using AdmActiveDirectoryHomePageContentItem = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage.IAdmWebUIActiveDirectoryHomePageContentItem;
using AdmBusinessUnitsHomePageContentItem = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage.IAdmWebUIBusinessUnitsHomePageContentItem;
using AdmHomePageChartItem = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage.IAdmWebUIHomePageChartItem;
using AdmHomePageContentItem = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage.IAdmWebUIHomePageContentItem;
using AdmReportHomePageContentItem = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage.IAdmWebUIReportHomePageContentItem;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	public partial class AdmWebUITypeConfigurationWrapper : AdmWebUIConfigurationWrapper, IAdmWebUITypeConfigurationWrapper
	{
		/// <summary>
		/// Turns user-facing report arguments into their raw stored form, checked against a
		/// report's configuration; used for report content items and home page charts.
		/// </summary>
		private IReportConvert reportConvert;
		private IReportQueries reportQueries;

		private IAdmConfigurationQueriesWrapper configurationQueriesWrapper;

		/// <summary>
		/// Entry point for saving: the base class writes the common settings first, then the
		/// type-specific sections follow, each writer skipping the sections whose parameter object
		/// is null.
		/// </summary>
		protected void WriteConfigurationParameters(WebUITypeConfigurationParameters parameters)
		{
			base.WriteConfigurationParameters(parameters);

			if (parameters == null)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			// AdmTop must implement IAdmWebUITypeConfiguration; any other object makes this cast
			// throw InvalidCastException before anything type-specific is written.
			var admConfiguration = (IAdmWebUITypeConfiguration)AdmTop;

			// Built once so that the management operations writer and the actions writer both work
			// from the same set of custom command wrappers.
			var customCommandWrappers = CreateCustomCommandInfoWrappers();

			// Root properties go first; the later writers each touch only their own section, so
			// their relative order matters only where two of them share the custom command
			// wrappers.
			WriteRootProperties(admConfiguration, parameters);
			WritePageFooterSettings(admConfiguration, parameters);
			WriteAccessControlForUsers(admConfiguration, parameters);
			WriteComponentsSettings(admConfiguration, parameters);
			WriteBrowsingFilterOptionsSettings(admConfiguration, parameters);
			WriteBrowsingNavigationSettings(admConfiguration, parameters);
			WriteBrowsingAccountPasswordStatusSettings(admConfiguration, parameters);
			WriteBrowsingUserImagesSettings(admConfiguration, parameters);
			WriteHomePageHeaderSettings(admConfiguration, parameters);
			WriteHomePageContentSettings(admConfiguration, parameters);
			WriteHomePageChartsSettings(admConfiguration, parameters);
			WriteManagementExecutionLogSettings(admConfiguration, parameters);
			WriteReportsSettings(admConfiguration, parameters);
			WriteSearchSettings(admConfiguration, parameters);
			WriteManagementFormsViewsSettings(admConfiguration, parameters);
			WriteManagementOperationsSettings(admConfiguration, parameters, customCommandWrappers);
			WriteActionsSettings(admConfiguration, parameters, customCommandWrappers);
			WriteMouseoverPopupSettings(admConfiguration, parameters);
		}

		/// <summary>
		/// Follows the pattern used by every section writer here: read the section, set its fields,
		/// then assign the whole section back so the change is stored on the configuration object.
		/// </summary>
		private void WriteHomePageHeaderSettings(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersHomePageHeaderSettings = parameters.HomePageHeaderSettings;
			if (parametersHomePageHeaderSettings == null)
			{
				return;
			}

			var admHomePageHeaderSettings = admConfiguration.HomePageHeaderSettings;
			admHomePageHeaderSettings.DisplayUserInfoEnabled =
				parametersHomePageHeaderSettings.DisplayUserInfoEnabled;
			admConfiguration.HomePageHeaderSettings = admHomePageHeaderSettings;
		}

		/// <summary>
		/// Rebuilds the home page content list in the order given by the parameters, reusing stored
		/// items whose id matches so that their other stored data is kept.
		/// </summary>
		private void WriteHomePageContentSettings(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersHomePageContentSettings = parameters.HomePageContentSettings;
			if (parametersHomePageContentSettings == null)
			{
				return;
			}

			var admHomePageContentSettings = admConfiguration.HomePageContentSettings;

			// The index must be built before WriteHomePageContentItems clears the collection;
			// clearing first would lose every existing item and force all of them to be created
			// anew.
			var allHomePageContentItems = GetAllHomePageContentItems(admHomePageContentSettings.ContentItems);
			WriteHomePageContentItems(admHomePageContentSettings.ContentItems,
				parametersHomePageContentSettings.ContentItems,
				allHomePageContentItems);

			admConfiguration.HomePageContentSettings = admHomePageContentSettings;
		}

		/// <summary>
		/// Indexes items by Id with the default, case-sensitive string comparer; two items with the
		/// same Id make Add throw ArgumentException, and a null Id makes it throw
		/// ArgumentNullException.
		/// </summary>
		private Dictionary<string, AdmHomePageContentItem> GetAllHomePageContentItems(
			IAdmWebUIHomePageContentItemsCollection admContentItems)
		{
			var result = new Dictionary<string, AdmHomePageContentItem>(admContentItems.Count);
			foreach (AdmHomePageContentItem admContentItem in admContentItems)
			{
				result.Add(admContentItem.Id, admContentItem);
			}

			return result;
		}

		/// <summary>
		/// Clears the stored list and refills it from contentItems; if an item throws partway
		/// through, the collection is left holding only the items added before it.
		/// </summary>
		private void WriteHomePageContentItems(
			IAdmWebUIHomePageContentItemsCollection admContentItems,
			ReadOnlyCollection<HomePageContentItem> contentItems,
			Dictionary<string, AdmHomePageContentItem> allHomePageContentItems)
		{
			admContentItems.Clear();

			foreach (var contentItem in contentItems)
			{
				AdmHomePageContentItem admContentItem;
				try
				{
					// A null Id or an Id with no stored match gets a brand-new item of the
					// requested content type, so unknown ids are treated as new items rather than
					// as errors.
					if (contentItem.Id == null ||
						!allHomePageContentItems.TryGetValue(contentItem.Id, out admContentItem))//если не получаем объект по id
					{
						admContentItem = admContentItems.Create(contentItem.ContentType);
					}
				}
				catch (ArgumentOutOfRangeException)
				{
					admContentItem = null;
				}

				if (admContentItem == null)
				{
					throw new NotSupportedException();
				}

				// Enabled and Title are common to every content type and are set before the
				// type-specific data.
				admContentItem.Enabled = contentItem.Enabled;
				admContentItem.Title = contentItem.Title;

				// Active Directory, business unit and report items carry extra data and are cast
				// to their specific types; the five listed types carry only Enabled and Title; any
				// other value throws, so it never reaches the collection.
				switch (contentItem.ContentType)
				{
					case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WUHCT_ACTIVEDIRECTORY:
						WriteHomePageContentItem((AdmActiveDirectoryHomePageContentItem)admContentItem,
							(ActiveDirectoryHomePageContentItem)contentItem);
						break;

					case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WUHCT_BUSINESSUNITS:
						WriteHomePageContentItem((AdmBusinessUnitsHomePageContentItem)admContentItem,
							(BusinessUnitsHomePageContentItem)contentItem);
						break;

					case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WUHCT_REPORT:
						WriteHomePageContentItem((AdmReportHomePageContentItem)admContentItem,
							(ReportHomePageContentItem)contentItem);
						break;

					case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WUHCT_NONE:
					case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WUHCT_QUICKACTIONS:
					case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WUHCT_APPROVALS:
					case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WUHCT_FAVORITES:
					case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WUHCT_RECENTLYVIEWED:
						break;

					default:
						throw new NotSupportedException();
				}

				admContentItems.Add(admContentItem);
			}
		}

		/// <summary>
		/// Writes a report content item: the report id always, and the converted arguments only
		/// when the report can be loaded.
		/// </summary>
		private void WriteHomePageContentItem(
			AdmReportHomePageContentItem admItem,
			ReportHomePageContentItem item)
		{
			// The "D" format with the invariant culture gives the same hyphenated id text on any
			// server culture.
			admItem.ReportId = item.ReportId.ToString("D", CultureInfo.InvariantCulture);

			// If the report no longer exists, ReportArguments is not written: a reused item keeps
			// its previous arguments and a new item keeps whatever Create gave it.
			try
			{
				var report = this.GetReport(item.ReportId);
				admItem.ReportArguments = reportConvert.ToRawArguments(item.ReportArguments, report.GetConfiguration());
			}
			catch (DirectoryObjectNotFoundException)
			{
			}
		}

		/// <summary>
		/// A business unit item stores only its page size beyond the common fields.
		/// </summary>
		private void WriteHomePageContentItem(
			AdmBusinessUnitsHomePageContentItem admItem,
			BusinessUnitsHomePageContentItem item)
		{
			admItem.PageSize = item.PageSize;
		}

		/// <summary>
		/// The list of directory objects is rebuilt before the page size is copied; both come from
		/// the parameter item.
		/// </summary>
		private void WriteHomePageContentItem(
			AdmActiveDirectoryHomePageContentItem admItem,
			ActiveDirectoryHomePageContentItem item)
		{
			WriteActiveDirectoryHomePageContentItemsCollection(admItem.Items, item.Items);
			admItem.PageSize = item.PageSize;
		}

		/// <summary>
		/// Unlike the content items, these entries are never reused: the collection is cleared and
		/// every entry is created fresh in the parameter order, so an empty parameter list leaves
		/// it empty.
		/// </summary>
		private void WriteActiveDirectoryHomePageContentItemsCollection(
			IAdmWebUIActiveDirectoryObjectItemsCollection admCollection,
			ReadOnlyCollection<ActiveDirectoryObjectItem> collection)
		{
			admCollection.Clear();

			foreach (var item in collection)
			{
				var admItem = admCollection.Create();
				// The web-side object reference is converted through the context's ADSI converter,
				// and the result is cast to the interop reference type the stored item expects.
				admItem.ObjectReference = (IAdmObjectReference)this.Context.AdsiConvert.ToAdmObjectReference(item.ObjectReference);
				admItem.Scope = item.Scope;
				admCollection.Add(admItem);
			}
		}

		/// <summary>
		/// Rebuilds the chart list like the content items, but matching is by Id only, a null or
		/// empty Id always means a new chart, and an unknown Id silently becomes a new chart.
		/// </summary>
		private void WriteHomePageChartsSettings(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersHomePageChartsSettings = parameters.HomePageChartsSettings;
			if (parametersHomePageChartsSettings == null)
			{
				return;
			}

			var admHomePageChartsSettings = admConfiguration.HomePageChartsSettings;
			admHomePageChartsSettings.Enabled = parametersHomePageChartsSettings.Enabled;

			// Existing charts are indexed before Clear below, so that a chart with a known Id
			// keeps its stored object; duplicate Ids here make Add throw.
			var admCharts = new Dictionary<string, AdmHomePageChartItem>(admHomePageChartsSettings.Charts.Count);
			foreach (AdmHomePageChartItem admChart in admHomePageChartsSettings.Charts)
			{
				admCharts.Add(admChart.Id, admChart);
			}

			admHomePageChartsSettings.Charts.Clear();
			foreach (var chart in parametersHomePageChartsSettings.Charts)
			{
				AdmHomePageChartItem admChart = null;
				if (!string.IsNullOrEmpty(chart.Id))
				{
					// On a miss TryGetValue sets admChart to null, which the null check below
					// turns into a new chart.
					admCharts.TryGetValue(chart.Id, out admChart);
				}

				if (admChart == null)
				{
					admChart = admHomePageChartsSettings.Charts.Create();
				}

				admChart.Enabled = chart.Enabled;
				admChart.Title = chart.Title;
				// Same culture-independent "D" id text as for report content items.
				admChart.ReportId = chart.ReportId.ToString("D", CultureInfo.InvariantCulture);
				admChart.ForceUseTotalCountChart = chart.ForceUseTotalCountChart;

				// A missing report is tolerated: the chart is still added with its id, title and
				// flags, and only its arguments stay unchanged.
				try
				{
					var report = this.GetReport(chart.ReportId);
					admChart.ReportArguments = reportConvert.ToRawArguments(chart.ReportArguments, report.GetConfiguration());
				}
				catch (DirectoryObjectNotFoundException)
				{

				}

				admHomePageChartsSettings.Charts.Add(admChart);
			}

			admConfiguration.HomePageChartsSettings = admHomePageChartsSettings;
		}

		/// <summary>
		/// Replaces the whole filter setup; the object type list is rebuilt from the parameters
		/// rather than merged with the stored one.
		/// </summary>
		private void WriteBrowsingFilterOptionsSettings(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersBrowsingFilterOptionsSettings = parameters.BrowsingFilterOptionsSettings;
			if (parametersBrowsingFilterOptionsSettings == null)
			{
				return;
			}

			// One array slot per parameter entry, in the same order; an empty list gives a
			// zero-length array and so clears the stored object types.
			var admBrowsingObjectTypesSettings = new IAdmWebUIBrowsingObjectTypeSettings[parametersBrowsingFilterOptionsSettings.ObjectTypes.Count];
			for (var i = 0; i < parametersBrowsingFilterOptionsSettings.ObjectTypes.Count; i++)
			{
				admBrowsingObjectTypesSettings[i] = new AdmWebUIBrowsingObjectTypeSettings(parametersBrowsingFilterOptionsSettings.ObjectTypes[i].ObjectType, 
					parametersBrowsingFilterOptionsSettings.ObjectTypes[i].IsContainer,
					parametersBrowsingFilterOptionsSettings.ObjectTypes[i].IconIndex);
			}

			var admBrowsingFilterOptionsSettings = admConfiguration.BrowsingFilterOptionsSettings;
			admBrowsingFilterOptionsSettings.FilterEnabled = parametersBrowsingFilterOptionsSettings.FilterEnabled;
			admBrowsingFilterOptionsSettings.Filter = parametersBrowsingFilterOptionsSettings.Filter;
			admBrowsingFilterOptionsSettings.ObjectTypes = admBrowsingObjectTypesSettings;
			admConfiguration.BrowsingFilterOptionsSettings = admBrowsingFilterOptionsSettings;
		}

		/// <summary>
		/// Plain copy of the navigation flags; only the top-level node needs a conversion step.
		/// </summary>
		private void WriteBrowsingNavigationSettings(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersBrowsingNavigationSettings = parameters.BrowsingNavigationSettings;
			if (parametersBrowsingNavigationSettings == null)
			{
				return;
			}

			var admBrowsingNavigationSettings = admConfiguration.BrowsingNavigationSettings;
			admBrowsingNavigationSettings.BrowseDialogEnabled = parametersBrowsingNavigationSettings.BrowseDialogEnabled;
			admBrowsingNavigationSettings.BrowseDialogInADSearchEnabled =
				parametersBrowsingNavigationSettings.BrowseDialogInADSearchEnabled;
			admBrowsingNavigationSettings.BrowseDialogInSelectObjectEnabled =
				parametersBrowsingNavigationSettings.BrowseDialogInSelectObjectEnabled;
			admBrowsingNavigationSettings.BrowseDialogInMainMenuEnabled =
				parametersBrowsingNavigationSettings.BrowseDialogInMainMenuEnabled;
			admBrowsingNavigationSettings.BrowseDialogInMainMenuDisplayADNodeEnabled =
				parametersBrowsingNavigationSettings.BrowseDialogInMainMenuDisplayADNodeEnabled;
			admBrowsingNavigationSettings.BrowseDialogInMainMenuDisplayBUNodeEnabled =
				parametersBrowsingNavigationSettings.BrowseDialogInMainMenuDisplayBUNodeEnabled;
			// The web-side reference is converted through the context's ADSI converter into the
			// interop reference type the setting holds.
			admBrowsingNavigationSettings.TopLevelNode =
				(IAdmObjectReference)this.Context.AdsiConvert.ToAdmObjectReference(parametersBrowsingNavigationSettings.
					TopLevelNode);
			admBrowsingNavigationSettings.ADPathsEnabled = parametersBrowsingNavigationSettings.ADPathsEnabled;
			admBrowsingNavigationSettings.ADPathsInObjectViewEnabled = parametersBrowsingNavigationSettings.ADPathsInObjectViewEnabled;
			admBrowsingNavigationSettings.ADPathsInMouseoverHintEnabled = parametersBrowsingNavigationSettings.ADPathsInMouseoverHintEnabled;
			admBrowsingNavigationSettings.ADPathsInAutocompleteItemsEnabled = parametersBrowsingNavigationSettings.ADPathsInAutocompleteItemsEnabled;
			admConfiguration.BrowsingNavigationSettings = admBrowsingNavigationSettings;
		}

		/// <summary>
		/// Copies the account and password status display options, including the day thresholds for
		/// account and password expiration, unchanged.
		/// </summary>
		private void WriteBrowsingAccountPasswordStatusSettings(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersBrowsingAccountPasswordStatusSettings = parameters.BrowsingAccountPasswordStatusSettings;
			if (parametersBrowsingAccountPasswordStatusSettings == null)
			{
				return;
			}

			var admBrowsingAccountPasswordStatusSettings =
				admConfiguration.BrowsingAccountPasswordStatusSettings;
			admBrowsingAccountPasswordStatusSettings.DisplayStatusEnabled =
				parametersBrowsingAccountPasswordStatusSettings.DisplayStatusEnabled;
			admBrowsingAccountPasswordStatusSettings.DisplayStatus =
				parametersBrowsingAccountPasswordStatusSettings.DisplayStatus;
			admBrowsingAccountPasswordStatusSettings.AccountExpirationAfterDays =
				parametersBrowsingAccountPasswordStatusSettings.AccountExpirationAfterDays;
			admBrowsingAccountPasswordStatusSettings.PasswordExpirationAfterDays =
				parametersBrowsingAccountPasswordStatusSettings.PasswordExpirationAfterDays;
			admConfiguration.BrowsingAccountPasswordStatusSettings = admBrowsingAccountPasswordStatusSettings;
		}

		/// <summary>
		/// Copies the user image options; the custom property name is stored whether or not
		/// CustomUserImagePropertyEnabled is set.
		/// </summary>
		private void WriteBrowsingUserImagesSettings(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersBrowsingUserImagesSettings = parameters.BrowsingUserImagesSettings;
			if (parametersBrowsingUserImagesSettings == null)
			{
				return;
			}

			var admBrowsingUserImagesSettings = admConfiguration.BrowsingUserImagesSettings;
			admBrowsingUserImagesSettings.DisplayInGridEnabled =
				parametersBrowsingUserImagesSettings.DisplayInGridEnabled;
			admBrowsingUserImagesSettings.CustomUserImagePropertyEnabled =
				parametersBrowsingUserImagesSettings.CustomUserImagePropertyEnabled;
			admBrowsingUserImagesSettings.CustomUserImageProperty =
				parametersBrowsingUserImagesSettings.CustomUserImageProperty;
			admConfiguration.BrowsingUserImagesSettings = admBrowsingUserImagesSettings;
		}

		/// <summary>
		/// Straight one-to-one copy of each component and My menu flag plus the enrollment prompt
		/// frequency.
		/// </summary>
		private void WriteComponentsSettings(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersComponentsSettings = parameters.ComponentsSettings;
			if (parametersComponentsSettings == null)
			{
				return;
			}

			var admComponentsSettings = admConfiguration.ComponentsSettings;
			admComponentsSettings.FavoritesEnabled = parametersComponentsSettings.FavoritesEnabled;
			admComponentsSettings.BasketEnabled = parametersComponentsSettings.BasketEnabled;
			admComponentsSettings.PasswordSelfServiceEnabled =
				parametersComponentsSettings.PasswordSelfServiceEnabled;
			admComponentsSettings.PasswordSelfServiceEnrollInvitationEnabled =
				parametersComponentsSettings.PasswordSelfServiceEnrollInvitationEnabled;
			admComponentsSettings.ApprovalsEnabled = parametersComponentsSettings.ApprovalsEnabled;
			admComponentsSettings.ServiceNotificationsEnabled =
				parametersComponentsSettings.ServiceNotificationsEnabled;
			admComponentsSettings.PromptUserToEnrollFrequency =
				parametersComponentsSettings.PromptUserToEnrollFrequency;
			admComponentsSettings.MyMenuEnabled = parametersComponentsSettings.MyMenuEnabled;
			admComponentsSettings.MyMenuWebUIEnabled = parametersComponentsSettings.MyMenuWebUIEnabled;
			admComponentsSettings.MyMenuMyAccountEnabled = parametersComponentsSettings.MyMenuMyAccountEnabled;
			admComponentsSettings.MyMenuMyApprovalsEnabled = parametersComponentsSettings.MyMenuMyApprovalsEnabled;
			admComponentsSettings.MyMenuMyRequestsEnabled = parametersComponentsSettings.MyMenuMyRequestsEnabled;
			admComponentsSettings.MyMenuMyManagedObjectsEnabled =
				parametersComponentsSettings.MyMenuMyManagedObjectsEnabled;
			admComponentsSettings.MyMenuMyDepartmentEnabled = parametersComponentsSettings.MyMenuMyDepartmentEnabled;
			admComponentsSettings.MyMenuMyTeamEnabled = parametersComponentsSettings.MyMenuMyTeamEnabled;
			admComponentsSettings.MyMenuPssEnabled = parametersComponentsSettings.MyMenuPssEnabled;
			admComponentsSettings.MyMenuPssEnrollEnabled = parametersComponentsSettings.MyMenuPssEnrollEnabled;
			admComponentsSettings.MyMenuPssReenrollEnabled = parametersComponentsSettings.MyMenuPssReenrollEnabled;
			admComponentsSettings.MyMenuPssDisenrollEnabled = parametersComponentsSettings.MyMenuPssDisenrollEnabled;
			admComponentsSettings.MyMenuSettingsEnabled = parametersComponentsSettings.MyMenuSettingsEnabled;
			admComponentsSettings.MyMenuSignOutEnabled = parametersComponentsSettings.MyMenuSignOutEnabled;
			admConfiguration.ComponentsSettings = admComponentsSettings;
		}

		/// <summary>
		/// The actual field copying is done by the shared WriteAccessControlSettings helper; this
		/// writer only handles the null check and the assignment back.
		/// </summary>
		private void WriteAccessControlForUsers(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersAccessControlForUsers = parameters.AccessControlForUsers;
			if (parametersAccessControlForUsers == null)
			{
				return;
			}

			var admAccessControlForUsers = admConfiguration.AccessControlForUsers;
			this.WriteAccessControlSettings(admAccessControlForUsers, parametersAccessControlForUsers);
			admConfiguration.AccessControlForUsers = admAccessControlForUsers;
		}

		/// <summary>
		/// The footer HTML is stored whether or not CustomFooterEnabled is set.
		/// </summary>
		private void WritePageFooterSettings(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersPageFooterSettings = parameters.PageFooterSettings;
			if (parametersPageFooterSettings == null)
			{
				return;
			}

			var admPageFooterSettings = admConfiguration.PageFooterSettings;
			admPageFooterSettings.CustomFooterEnabled = parametersPageFooterSettings.CustomFooterEnabled;
			admPageFooterSettings.CustomFooterHtml = parametersPageFooterSettings.CustomFooterHtml;
			admConfiguration.PageFooterSettings = admPageFooterSettings;
		}

		/// <summary>
		/// Each root property is optional on its own: a null value leaves the stored one unchanged;
		/// for example a null Priority keeps the stored priority, while Priority 5 writes 5. The
		/// caller has already rejected a null parameters object.
		/// </summary>
		private static void WriteRootProperties(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
		{
			if (parameters.DisplayName != null)
			{
				admConfiguration.DisplayName = parameters.DisplayName;
			}

			if (parameters.Priority != null)
			{
				admConfiguration.Priority = parameters.Priority.Value;
			}

			if (parameters.ReportsEnabled != null)
			{
				admConfiguration.ReportsEnabled = parameters.ReportsEnabled.Value;
			}

			if (parameters.SearchEnabled != null)
			{
				admConfiguration.SearchEnabled = parameters.SearchEnabled.Value;
			}

			if (parameters.HomePageEnabled != null)
			{
				admConfiguration.HomePageEnabled = parameters.HomePageEnabled.Value;
			}

			if (parameters.SignInUseCommonSettingsEnabled != null)
			{
				admConfiguration.SignInUseCommonSettingsEnabled = parameters.SignInUseCommonSettingsEnabled.Value;
			}
		}

		/// <summary>
		/// Copies the report flags and visibility modes, then replaces both the specific overview
		/// list and the specific report list with freshly built string arrays.
		/// </summary>
		private void WriteReportsSettings(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersReportsSettings = parameters.ReportsSettings;
			if (parametersReportsSettings == null)
			{
				return;
			}

			var admReportsSettings = admConfiguration.ReportsSettings;
			admReportsSettings.ShowOverviewsEnabled = parametersReportsSettings.ShowOverviewsEnabled;
			admReportsSettings.OverviewVisibilityMode = parametersReportsSettings.OverviewVisibilityMode;
			admReportsSettings.ShowReportsEnabled = parametersReportsSettings.ShowReportsEnabled;
			admReportsSettings.ReportsVisibilityMode = parametersReportsSettings.ReportsVisibilityMode;
			admReportsSettings.ShowScheduledReportsEnabled = parametersReportsSettings.ShowScheduledReportsEnabled;
			admReportsSettings.ShowRecentlyViewedReportsEnabled = parametersReportsSettings.ShowRecentlyViewedReportsEnabled;
			admReportsSettings.SelfSchedulingOfReportsEnabled = parametersReportsSettings.SelfSchedulingOfReportsEnabled;
			admReportsSettings.PinningOfReportsEnabled = parametersReportsSettings.PinningOfReportsEnabled;

			// Each entry is stored as its ToString text; an empty parameter list produces an empty
			// array and clears the stored list.
			IList<string> admSpecificOverviews = new List<string>();
			foreach (var overview in parametersReportsSettings.SpecificOverviews)
			{ 
				admSpecificOverviews.Add(overview.ToString());
			}
			admReportsSettings.SpecificOverviews = admSpecificOverviews.ToArray();

			IList<string> admSpecificReports = new List<string>();
			foreach (var overview in parametersReportsSettings.SpecificReports)
			{
				admSpecificReports.Add(overview.ToString());
			}
			admReportsSettings.SpecificReports = admSpecificReports.ToArray();

			admConfiguration.ReportsSettings = admReportsSettings;
		}

		/// <summary>
		/// Replaces the object type lists of the quick, advanced and alphabetical searches, the
		/// advanced search properties and the alphabets with arrays built from the parameters.
		/// </summary>
		private void WriteSearchSettings(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersSearchSettings = parameters.SearchSettings;

			if (parametersSearchSettings == null)
			{
				return;
			}

			var admSearchSettings = admConfiguration.SearchSettings;

			admSearchSettings.QuickSearchObjectTypes = GetAdmSearchObjectTypes(parametersSearchSettings.QuickSearchObjectTypes);
			admSearchSettings.AdvancedSearchObjectTypes = GetAdmSearchObjectTypes(parametersSearchSettings.AdvancedSearchObjectTypes);
			admSearchSettings.AdvancedSearchProperties = parametersSearchSettings.AdvancedSearchProperties.ToArray();

			admSearchSettings.AlphabeticalSearchObjectTypes = GetAdmSearchObjectTypes(parametersSearchSettings.AlphabeticalSearchObjectTypes);
			// Each alphabet becomes a new interop object; Cast gives the array the interface
			// element type the setting expects.
			admSearchSettings.AlphabeticalSearchAlphabets = parametersSearchSettings.AlphabeticalSearchAlphabets
				.Select(a => new AdmWebUISearchAlphabet(a.Language, a.Letters)).Cast<IAdmWebUISearchAlphabet>().ToArray();

			admConfiguration.SearchSettings = admSearchSettings;
		}

		/// <summary>
		/// Maps each search object type to a new interop object in the same order; Cast is needed
		/// so ToArray yields an interface-typed array matching the return type.
		/// </summary>
		private IAdmWebUISearchObjectType[] GetAdmSearchObjectTypes(ReadOnlyCollection<SearchObjectType> searchObjectTypes)
		{
			return searchObjectTypes
				.Select(s => new AdmWebUISearchObjectType(s.DisplayName, s.DirectoryObjectTypes.ToArray(), s.Visible,
					s.SearchByDefault, s.Tooltip, s.ConfiguratorDisplayName)).Cast<IAdmWebUISearchObjectType>().ToArray();
		}

		/// <summary>
		/// Copies the execution log display and expand modes unchanged.
		/// </summary>
		private void WriteManagementExecutionLogSettings(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersManagementExecutionLogSettings = parameters.ManagementExecutionLogSettings;
			if (parametersManagementExecutionLogSettings == null)
			{
				return;
			}

			var admManagementExecutionLogSettings = admConfiguration.ManagementExecutionLogSettings;
			admManagementExecutionLogSettings.ExecutionLogDisplayMode =
				parametersManagementExecutionLogSettings.ExecutionLogDisplayMode;
			admManagementExecutionLogSettings.ExecutionLogExpandMode =
				parametersManagementExecutionLogSettings.ExecutionLogExpandMode;
			admConfiguration.ManagementExecutionLogSettings = admManagementExecutionLogSettings;
		}

		/// <summary>
		/// Rebuilds the per-object-type forms and views. Each entry is always a new object; a
		/// stored entry with the same object type only serves as the previous state passed to the
		/// view writer.
		/// </summary>
		private void WriteManagementFormsViewsSettings(IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var parametersManagementFormsViewsSettings = parameters.ManagementFormsViewsSettings;
			if (parametersManagementFormsViewsSettings == null)
			{
				return;
			}

			IAdmWebUIManagementFormsViewsSettings admManagementFormsViewsSettings =
				admConfiguration.ManagementFormsViewsSettings;

			IAdmWebUIObjectTypeConfigurationsCollection admObjectTypeConfigurations =
				admManagementFormsViewsSettings.ObjectTypes;

			// Existing configurations are indexed by object type before Clear below, because
			// afterwards the previous views could no longer be consulted.
			var allObjectTypeConfigurations = GetAllObjectTypeConfigurations(admObjectTypeConfigurations);

			admManagementFormsViewsSettings.ObjectTypes.Clear();
			foreach (var objectTypeConfig in parametersManagementFormsViewsSettings.ObjectTypes)
			{
				// Create is called on the collection captured before clearing, so the new entry is
				// built even when a stored entry with the same object type exists.
				var admObjectTypeConfiguration = admObjectTypeConfigurations.Create();
				admObjectTypeConfiguration.ObjectType = objectTypeConfig.ObjectType;

				IAdmWebUIObjectTypeConfiguration oldAdmobjectTypeConfig;
				// A null object type skips the lookup, since a null dictionary key would throw;
				// such entries, like unmatched ones, are written without previous views.
				if (objectTypeConfig.ObjectType != null && allObjectTypeConfigurations.TryGetValue(objectTypeConfig.ObjectType, out oldAdmobjectTypeConfig))
				{
					// The three-argument overload also receives the stored view of the matching
					// previous entry for each of the four views.
					WriteDirectoryObjectView(admObjectTypeConfiguration.DetailsView, objectTypeConfig.DetailsView,
						oldAdmobjectTypeConfig.DetailsView);
					WriteDirectoryObjectView(admObjectTypeConfiguration.CreateView, objectTypeConfig.CreateView,
						oldAdmobjectTypeConfig.CreateView);
					WriteDirectoryObjectView(admObjectTypeConfiguration.ModifyView, objectTypeConfig.ModifyView,
						oldAdmobjectTypeConfig.ModifyView);
					WriteDirectoryObjectView(admObjectTypeConfiguration.RenameView, objectTypeConfig.RenameView,
						oldAdmobjectTypeConfig.RenameView);
					admManagementFormsViewsSettings.ObjectTypes.Add(admObjectTypeConfiguration);
				}
				else
				{
					// No previous entry matched, so each view is written from the parameters
					// alone.
					WriteDirectoryObjectView(admObjectTypeConfiguration.DetailsView, objectTypeConfig.DetailsView);
					WriteDirectoryObjectView(admObjectTypeConfiguration.CreateView, objectTypeConfig.CreateView);
					WriteDirectoryObjectView(admObjectTypeConfiguration.ModifyView, objectTypeConfig.ModifyView);
					WriteDirectoryObjectView(admObjectTypeConfiguration.RenameView, objectTypeConfig.RenameView);
					admManagementFormsViewsSettings.ObjectTypes.Add(admObjectTypeConfiguration);
				}
			}

			admConfiguration.ManagementFormsViewsSettings = admManagementFormsViewsSettings;
		}

	}
}
