namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration
{
    /// <summary>
    /// JSON serialization params of WebInterfaceConfig.
    /// </summary>
	public class WebInterfaceConfigJsonParams : ConfigObjectJsonParamsBase
	{
		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Name = "name";

		/// <summary>
		/// Name of serialized element
		/// </summary> 
		public const string Id = "id";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string InitialBuiltInId = "initialBuiltInId";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Enabled = "enabled";

		/// <summary>
		/// Name of serialized element
		/// </summary> 
		public const string DisplayName = "displayName";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Priority = "priority";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string AccessControlForUsers = "accessControlForUsers";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string AccessControlForWebServers = "accessControlForWebServers";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Components = "components";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string AccountAndPasswordStatuses = "accountAndPasswordStatuses";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string UserImages = "userImages";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string FormsAndViews = "formsAndViews";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Operations = "operations";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string ExecutionLog = "executionLog";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string AutoLogon = "autoLogon";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string BruteForceProtection = "bruteForceProtection";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string IdleSignOut = "idleSignOut";

        /// <summary>
        /// Name of serialized element
        /// </summary> 
        public const string SignInUsernameSettings = "signInUsernameSettings";

        /// <summary>
        /// Name of serialized element
        /// </summary>
        public const string SignInPageCustomization = "signInPageCustomization";
		 
        /// <summary>
		/// Name of serialized element
		/// </summary>
		public const string HelpAndSupportLinks = "helpAndSupportLinks";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Logo = "logo";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Favicon = "favicon";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Colors = "colors";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Translations = "translations";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string AdvancedParameters = "advancedParameters";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Columns = "columns";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Navigation = "navigation";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string BrowsingFilter = "browsingFilter";

		/// <summary>
		/// Name of serialized element
		/// </summary> 
		public const string HomePageHeader = "homePageHeader";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string HomePageContent = "homePageContent";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string HomePageCards = "homePageCards";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string HomePageCharts = "homePageCharts";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Actions = "actions";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string ReportsEnabled = "reportsEnabled";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string SearchEnabled = "searchEnabled";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string HomePageEnabled = "homePageEnabled";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string UseCommonSignInSettings = "useCommonSignInSettings";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string PageFooter = "pageFooter";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Search = "search";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Reports = "reports";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string MouseoverPopups = "mouseoverPopups";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string QuickSelectAndFilter = "quickSelectAndFilter";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Theme = "theme";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string WebInterfaceSelection = "webInterfaceSelection";

		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string SignInPasswordSelfService = "signInPasswordSelfService";
		
		/// <summary>
		/// Name of serialized element
		/// </summary>
		public const string Description = "description";

		/// <summary>
		/// Name of elements to return.
		/// </summary>
		public string[] Elements { get; set; }

        /// <summary>
        /// <see cref="IncludeReferencedObjects"/>
        /// </summary>
		public bool IncludeReferencedObjects { get; set; }

        /// <summary>
        /// <see cref="ReturnReferencesToUnavailableObjects"/>
        /// </summary>
		public bool ReturnReferencesToUnavailableObjects { get; set; }
	}
}
