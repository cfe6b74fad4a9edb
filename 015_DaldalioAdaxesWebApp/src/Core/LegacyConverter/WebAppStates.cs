namespace Daldalio.Adaxes.Web.App.Core.LegacyConverter
{
    /// <summary>
    /// Constants for webapp's state names
    /// </summary>
    public static class WebAppStates
    {
        #region pre-auth states

        /// <summary>
        /// state name constant
        /// </summary>
        public const string Dispatcher = "app.dispatcher";

        /// <summary>
        /// state name constant 
        /// </summary>
        public const string SignIn = "app.preauthview.signin";

        /// <summary>
        /// state name constant
        /// </summary>
        public const string SelfPasswordReset = "app.preauthview.selfpasswordreset";

        /// <summary>
        /// state name constant 
        /// </summary>
        public const string SelfPasswordResetOffline = "app.preauthview.selfpasswordresetoffline";

        /// <summary>
        /// state name constant 
        /// </summary>
        public const string ChangePassword = "app.preauthview.changepassword";

        #endregion

        #region post-auth states

        /// <summary>
        /// state name constant 
        /// </summary>
        public const string Browse = "app.mainview.browse";

        /// <summary>
        /// search alphabetical state
        /// </summary>
        public const string SearchAlphabetical = "app.mainview.alphabeticalsearch";

        /// <summary>
        /// Advanced search state
        /// </summary>
        public const string SearchAdvanced = "app.mainview.advancedsearch";

        /// <summary>
        /// Self edit state
        /// </summary>
        public const string MyProperties = "app.mainview.myproperties";

        /// <summary>
        /// Basket view state
        /// </summary>
        public const string Basket = "app.mainview.basket";

        #endregion
    }
}
