/*
 * App-relative addresses of the site's pages and its help start page, used for redirects and links
 * such as the fallback return URL in SendMailControl.
 */
namespace Daldalio.Adaxes.Web.UI.Utils
{
    public static class Pages
    {
        public const string AdvancedUserSettings = "~/AdvancedUserSettings.aspx";
        public const string Approvals = "~/Approvals.aspx";
        public const string Basket = "~/Basket.aspx";
        public const string ChangePassword = "~/ChangePassword.aspx";
        public const string CreateObject = "~/CreateObject.aspx";
        public const string Default = "~/Default.aspx";
        public const string EditObject = "~/EditObject.aspx";
        public const string Error = "~/Error.aspx";
        public const string Favorites = "~/Favorites.aspx";
        /// <summary>
        /// The constant name differs from the file name: LogOn points to SignIn.aspx.
        /// </summary>
        public const string LogOn = "~/SignIn.aspx";
        public const string PrintObject = "~/PrintObject.aspx";
        public const string PrintReport = "~/PrintReport.aspx";
        public const string RenameObject = "~/RenameObject.aspx";
        public const string ViewReport = "~/ViewReport.aspx";
        public const string SearchSimple = "~/SearchSimple.aspx";
        public const string SearchAlphabetical = "~/SearchAlphabetical.aspx";
        public const string SelectObject = "~/SelectObject.aspx";
        public const string SendMail = "~/SendMail.aspx";
        public const string Settings = "~/Settings.aspx";
        public const string ViewApproval = "~/ViewApproval.aspx";
        public const string ViewObject = "~/ViewObject.aspx";

        /// <summary>
        /// The help entry is a static HTML file under ~/Help rather than an .aspx page.
        /// </summary>
        public const string HelpMainPage = "~/Help/default.htm";
    }
}
