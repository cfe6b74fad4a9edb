using System.Globalization;

namespace Daldalio.Adaxes.Web.Utils
{
    /// <summary>
    /// Provides system information (e.g. files paths, URLs).
    /// </summary>
    internal static class AdaxesSiteInfo
    {
        #region Web sites URL's

        /// <summary>URL for the Adaxes site.</summary>
        public const string SiteUrl = "http://vendor.example";
        /// <summary>URL for the product support request page.</summary>
        public const string SupportRequestPageUrl = SiteUrl + "/support_request.htm";
        /// <summary>URL for the product support issues submission page.</summary>
        public const string BugReportPageUrl = SiteUrl + "/support_bug.htm";
        /// <summary>URL for the product support suggestions submission page.</summary>
        public const string SuggestionsPageUrl = SiteUrl + "/support_suggestions.htm";
        /// <summary>URL for the product FAQ page.</summary>
        public const string FaqPageUrl = SiteUrl + "/support_faq.htm";
        /// <summary>URL for the product forum.</summary>
        public const string ForumUrl = SiteUrl + "/forum";
        /// <summary>URL for the product online help.</summary>
        public const string HelpUrl = SiteUrl + "/help";
        /// <summary>URL template for an article of the product online help.</summary>
        public const string HelpArticleUrlTemplate = HelpUrl + "/default.htm?{0}";

        /// <summary>URL for the help article about changing mail settings of the service.</summary>
        public static string ChangeServiceMailSettingsPageUrl
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, HelpArticleUrlTemplate,
                    "HowDoI.ManageService.ChangeSMTPSettings.html");
            }
        }

        #endregion
    }
}
