/*
 * Contract for one Web interface type configuration. It extends the shared configuration contract
 * with a settable display name and priority, a type id, and flags for self password reset and for
 * using common sign-in settings. It adds settings groups for user access, actions, browsing,
 * components, theme, home page, management, popups, footer, quick-select filter, reports and
 * search. It can produce a typed snapshot, apply modifications asynchronously, and copy itself to
 * another configuration.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
	public interface IWebUITypeConfiguration
		: IWebUIConfiguration,
			IDirectoryObject,
			IConfigurationSnapshotReader
	{
		#region Properties

		/// <summary>
		/// DisplayName and Priority are the only settable properties this contract adds.
		/// </summary>
		string DisplayName { get; set; }

		int Priority { get; set; }

		string WebUITypeId { get; }

		bool IsSelfPasswordResetEnabled { get; }

		bool IsSignInUseCommonSettingsEnabled { get; }

		AccessControlSettings AccessControlForUsers { get; }

		ActionsSettings ActionsSettings { get; }

		BrowsingAccountPasswordStatusSettings BrowsingAccountPasswordStatusSettings { get; }

		BrowsingColumnsSettings BrowsingColumnsSettings { get; }

		BrowsingFilterOptionsSettings BrowsingFilterOptionsSettings { get; }

		BrowsingNavigationSettings BrowsingNavigationSettings { get; }

		BrowsingUserImagesSettings BrowsingUserImagesSettings { get; }

		ComponentsSettings ComponentsSettings { get; }

		DesignThemeSettings DesignThemeSettings { get; }

		HomePageCardsSettings HomePageCardsSettings { get; }

		HomePageChartsSettings HomePageChartsSettings { get; }

		HomePageContentSettings HomePageContentSettings { get; }

		HomePageHeaderSettings HomePageHeaderSettings { get; }

		ManagementExecutionLogSettings ManagementExecutionLogSettings { get; }

		ManagementFormsViewsSettings ManagementFormsViewsSettings { get; }

		ManagementOperationsSettings ManagementOperationsSettings { get; }

		MouseoverPopupSettings MouseoverPopupSettings { get; }

		PageFooterSettings PageFooterSettings { get; }

		QuickSelectFilterSettings QuickSelectFilterSettings { get; }

		ReportsSettings ReportsSettings { get; }

		SearchSettings SearchSettings { get; }

		#endregion Properties

		#region Methods

		WebUITypeConfigurationSnapshot GetSnapshot();

		/// <exception cref="WrongParametersException">
		/// Parameter modifications is null.
		/// </exception>
		Task<OperationResult> ModifyConfigurationAsync(
			WebUITypeConfigurationParameters modifications);

		/// <summary>
		/// The copy runs from this configuration to destinationWrapper.
		/// </summary>
		void CopyTo(
			IWebUITypeConfiguration destinationWrapper);

		#endregion Methods
	}
}
