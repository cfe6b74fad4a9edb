/*
 * Query-string parameter names shared by the pages, so code that builds a URL and code that reads
 * it use the same key. SendMailControl uses ReturnUrl to find where to go back to, and reads the
 * literal "email", which equals Email here.
 */
namespace Daldalio.Adaxes.Web.UI.Utils
{
    internal static class UrlParametersNames
    {
        public const string CallbackMethod = "callbackMethod";
        public const string Domain = "domain";
        public const string Email = "email";
        public const string Guid = "guid";
        public const string Key = "key";
        public const string Letter = "letter";
        public const string MembershipInfoType = "membershipInfo";
        public const string ObjectType = "objectType";
        public const string ObjectTypes = "objectTypes";
        public const string OnlyInCurrentForest = "onlyInCurrentForest";
        public const string Path = "path";
        public const string PageIndex = "pageIndex";
        public const string RedirectToDeafultPage = "redirectToDefaultPage";
        /// <summary>
        /// Unlike the other names, this one starts with a capital letter.
        /// </summary>
        public const string ReturnUrl = "ReturnUrl";
        public const string SearchCriterias = "searchCriterias";
        public const string SelectPrincipals = "selectPrincipals";
        public const string State = "state";
        public const string QuickSearch = "quickSearch";
        public const string Title = "title";
        public const string Type = "type";
        public const string UserName = "userName";
    }
}
