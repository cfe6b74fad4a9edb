namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// These names are query-string keys shared by pages and scripts, so renaming a value breaks
	/// existing links and client code.
	/// </summary>
	internal static class UrlParametersNames {
		/// <summary>
		/// Represents the method name for asynchronous requests.
		/// </summary>
		public const string CallbackMethod = "callbackMethod";

		/// <summary>
		/// Represents a searched domain which is selected to determine base for searching domain.
		/// </summary>
		public const string Domain = "domain";

		/// <summary>
		/// Represents an E-mail address.
		/// </summary>
		public const string Email = "email";

		/// <summary>
		/// Represents a GUID of any object.
		/// </summary>
		public const string Guid = "guid";

		/// <summary>
		/// Represents a search key in string format.
		/// </summary>
		public const string Key = "key";

		/// <summary>
		/// Represents a letter of a search criteria.
		/// </summary>
		public const string Letter = "letter";

		/// <summary>
		/// Represents a type of group membership information.
		/// </summary>
		public const string MembershipInfoType = "membershipInfo";

		/// <summary>
		/// Represents an Active Directory object type.
		/// </summary>
		public const string ObjectType = "objectType";

		/// <summary>
		/// Represents an Active Directory object types.
		/// </summary>
		public const string ObjectTypes = "objectTypes";

		/// <summary>
		/// Represents a common Active Directory object types.
		/// </summary>
		public const string CommonObjectTypes = "commonObjectTypes";

		/// <summary>
		/// Determines whether to search only in current forest.
		/// </summary>
		public const string OnlyInCurrentForest = "onlyInCurrentForest";

		/// <summary>
		/// Represents a service path.
		/// </summary>
		public const string Path = "path";

		/// <summary>
		/// Indicates pages to be displayed in sceleton of browsing directory.
		/// </summary>
		public const string PagesToDisplay = "pagesToDisplay";

		/// <summary>
		/// Shows previous URL.
		/// </summary>
		public const string ReturnUrl = "ReturnUrl";

		/// <summary>
		/// Represents a set of new active directory search criteria.
		/// </summary>
		public const string SearchCriterias = "searchCriterias";

		/// <summary>
		/// Represents a string in SnmpParams format
		/// that contains info about selected principals.
		/// </summary>
		public const string SelectPrincipals = "selectPrincipals";

		/// <summary>
		/// Represents an application state in a query string.
		/// </summary>
		public const string State = "state";
		/// <summary>
		/// The value strings are case-sensitive as written; each constant's value must stay unique
		/// within this class.
		/// </summary>
		public const string QuickSearch = "quickSearch";
		public const string SortingOptions = "sortingOptions";
		public const string Title = "title";

		/// <summary>
		/// Represents a type that is currently in scope.
		/// </summary>
		public const string Type = "type";

		/// <summary>
		/// Represents a user name.
		/// </summary>
		public const string UserName = "userName";

		/// <summary>
		/// Represents a password of a user.
		/// </summary>
		public const string Password = "password";
		public const string VisibleColumns = "visibleColumns";

		/// <summary>
		/// Represents a data identifier that is passed to review page.
		/// </summary>
		public const string DataId = "dataId";

		/// <summary>
		/// Represents a result data identifier.
		/// </summary>
		public const string ResultDataId = "resultDataId";
		public const string ExchangeTask = "exchangeTask";
		public const string PageSize = "pageSize";
		public const string GroupType = "groupType";
		public const string GroupScope = "groupScope";

		/// <summary>
		/// Represents any Id.
		/// </summary>
		public const string Id = "id";
		/// <summary>
		/// Note that the constant name and its value differ here: Confirmation maps to "confirm".
		/// </summary>
		public const string Confirmation = "confirm";
		public const string Error = "error";

		/// <summary>
		/// Represents a hypertext reference.
		/// </summary>
		public const string Url = "url";

		/// <summary>
		/// Represents any width.
		/// </summary>
		public const string Width = "width";
		
		/// <summary>
		/// Represents any height.
		/// </summary>
		public const string Height = "height";
		
		/// <summary>
		/// Represents whether an overlay is required.
		/// </summary>
		public const string Overlay = "overlay";

		/// <summary>
		/// Gets the name of the container to place admin's objects in.
		/// </summary>
		public const string ContainerPath = "containerPath";

		/// <summary>
		/// Gets the name of config provider key.
		/// </summary>
		public const string ConfigProviderKey = "configProdiderKey";
		/// <summary>
		/// The value is spelled "configProdiderData", like the key parameter above; callers use
		/// these exact strings, so correcting the spelling changes the query string.
		/// </summary>
		public const string ConfigProviderData = "configProdiderData";

		/// <summary>
		/// Gets the name of the parameter that allows multiple selection in a dialog.
		/// </summary>
		public const string DialogMultipleSelection = "dialogMultipleSelection";

		/// <summary>
		/// Gets the name of the parameter that defines whether a dialog footer panel is visible.
		/// </summary>
		public const string DialogFooterPanelVisible = "dialogFooterPanelVisible";

		/// <summary>
		/// Gets the name of the page control title parameter.
		/// </summary>
		public const string PageControlTitle = "pageControlTitle";

		/// <summary>
		/// Gets the name of the LDAP filter parameter.
		/// </summary>
		public const string LdapFilter = "ldapFilter";

		/// <summary>
		/// Gets the name of the additional properties parameter.
		/// </summary>
		public const string AdditionalProperties = "additionalProperties";

		/// <summary>
		/// Gets the name of the parameter that defines whether the domain root is RootDSE.
		/// </summary>
		public const string DomainRootIsRootDse = "domainRootIsRootDse";

		/// <summary>
		/// Gets the name of the base container DN parameter.
		/// </summary>
		public const string BaseContainerDN = "baseContainerDN";

		/// <summary>
		/// Gets the name of the parameter that defines whether a search starts automatically.
		/// </summary>
		public const string AutoStartSearch = "autoStartSearch";

		/// <summary>
		/// Gets the name of the parameter that restricts a search to the domain forest.
		/// </summary>
		public const string SearchOnlyInDomainForest = "searchOnlyInDomainForest";
	}
}
