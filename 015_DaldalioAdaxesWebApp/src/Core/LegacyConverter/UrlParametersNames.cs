namespace Daldalio.Adaxes.Web.App.Core.LegacyConverter
{
    /// <summary>
    /// Constants for url parameter names.
    /// </summary>
    public static class UrlParametersNames
    {
		/// <summary>User name param</summary>
		public const string UserName = "username";
		/// <summary>Password param</summary>
		public const string Password = "password";
		/// <summary>Path param</summary>
		public const string Path = "path";
		/// <summary>Guid param</summary>
		public const string Guid = "guid";
		/// <summary>Object key param.</summary>
        public const string ObjectKey = "objectKey";

		/// <summary>Edit mode params</summary>
	    public const string EditMode = "editMode";

		/// <summary>
		/// Param means that signin should to ignore login page and try winlogon-authentication
		/// </summary>
		public const string WinLogon = "winlogon";
        
		/// <summary>Request key param.</summary>
		public const string Requestkey = "requestkey";

		/// <summary>
		/// Operational param
		/// </summary>
		public const string Operation = "operation";

		// Exchange-related

		/// <summary>Exchange task param.</summary>
		public const string ExchangeTask = "exchangeTask";       

		// Search params

		/// <summary>
		/// Search params
		/// </summary>
		public const string SearchParams = "searchParams";

		/// <summary>
		/// Object types
		/// </summary>
		public const string ObjectTypes = "objectTypes";

		/// <summary>
		/// Search criterias
		/// </summary>
		public const string SearchCriterias = "searchCriterias";

		/// <summary>
		/// Search letter
		/// </summary>
		public const string Letter = "letter";
		
		/// <summary>
		/// Object type (in criteria dialog)
		/// </summary>
		public const string ObjectType = "objectType";

		/// <summary>
		/// Action id 
		/// </summary>
		public const string LegacyActionId = "id";

		/// <summary>
		/// Action id
		/// </summary>
		public const string ActionId = "actionId";

        /// <summary>
        /// Shows, if a user enrolling for strong authentication
        /// </summary>
        public const string PssEnroll = "pssEnroll";

	    /// <summary>
	    /// Same as redirectUrl for winlogon entry-point.
	    /// The only difference is the mame of url-parameter
	    /// </summary>
	    public const string ReturnUrl = "ReturnUrl";
    } 
}
