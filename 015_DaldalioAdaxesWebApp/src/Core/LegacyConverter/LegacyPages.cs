namespace Daldalio.Adaxes.Web.App.Core.LegacyConverter
{
    /// <summary>
    /// A constants for old-style page names
    /// </summary>
    public static class LegacyPages
    {
        #region pages

        /// <summary>
        /// Old-style sign in page name
        /// </summary>
        public const string SignIn = "SignIn";
        /// <summary>
        /// Old-style view object.
        /// </summary>
        public const string ViewObject = "ViewObject";
        /// <summary>
        /// Old-style edit object.
        /// </summary>
        public const string EditObject = "EditObject";
        /// <summary>
        /// Old-style change password for user.
        /// </summary>
        public const string SelfPasswordReset = "SelfPasswordReset";
        /// <summary>
        /// Old-style temporary disabled page.
        /// </summary>
        public const string Offline = "Offline";


        /// <summary>
        /// Old-style change object password dialog.
        /// </summary>
        public const string ChangePassword = "ChangePassword";
        /// <summary>
        /// Old-style search page.
        /// </summary>
        public const string SearchAlphabetical = "SearchAlphabetical";
        /// <summary>
        /// Old-style simple search page.
        /// </summary>
        public const string SearchSimple = "SearchSimple";
        /// <summary>
        /// Old-style user advanced settings page.
        /// </summary>
        public const string AdvancedUserSettings = "AdvancedUserSettings";
        /// <summary>
        /// Old-style my properties page.
        /// </summary>
        public const string MyProperties = "MyProperties";
        /// <summary>
        /// Old-style exchange tasks dialog.
        /// </summary>
        public const string ExchangeTasks = "ExchangeTasks";
        /// <summary>
        /// Old-style object rename dialog.
        /// </summary>
        public const string RenameObject = "RenameObject";
        /// <summary>
        /// Old-style object create dialog.
        /// </summary>
        public const string CreateObject = "CreateObject";

        /// <summary>
        /// It is not a page. It is echo url request.
        /// </summary>
        public const string HomeAction = "HomeAction";

        /// <summary>
        /// Old-style copy object dialog.
        /// </summary>
        public const string CopyObject = "CopyObject";

        /// <summary>
        /// Old-style pss/otp enroll page
        /// </summary>
        public const string PssEnroll = "PssEnroll";

        /// <summary>
        /// Legacy Basket state. It is obsolete does not have an entry point from old UI
        /// </summary>
        public const string Basket = "BasketPage";
        #endregion
    }
}
