namespace Daldalio.Adaxes.Ldap.Filter.PropertyCriteria
{
	/// <summary>
	/// Custom virtual properties that are mostly used in the object templates.
	/// </summary>
	public static class SearchCriterionVirtualProperties
	{
		/// <summary>
		/// Checks whether the account is disabled.
		/// </summary>
		public const string AccountDisabled = "adm-SearchAttrAccountDisabled";
		/// <summary>
		/// Checks whether a smart card is required for logon.
		/// </summary>
		public const string SmartCardRequired = "adm-SearchAttrSmartCardRequired";
		/// <summary>
		/// Checks whether the password is not required.
		/// </summary>
		public const string PasswordNotRequired = "adm-SearchAttrPasswordNotRequired";
		/// <summary>
		/// Checks whether the password never expires.
		/// </summary>
		public const string PasswordNeverExpires = "adm-SearchAttrPasswordNeverExpires";
		/// <summary>
		/// Checks whether the password must be changed at logon.
		/// </summary>
		public const string ChangePasswordAtLogon = "adm-SearchAttrChangePasswordAtLogon";
		/// <summary>
		/// Checks whether the password of a user is required to be stored using reversible encryption.
		/// </summary>
		public const string ReversiblePasswordEncryption = "adm-SearchAttrReversiblePasswordEncryption";
	}
}
