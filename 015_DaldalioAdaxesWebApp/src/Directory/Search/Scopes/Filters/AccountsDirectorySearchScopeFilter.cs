/*
 * Search scope filter that holds optional requested object types and an optional enabled state,
 * identified by TypeName "DirectoryAccounts".
 */
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
    public class AccountsDirectorySearchScopeFilter : DirectorySearchScopeFilter
    {
        public const string TypeName = "DirectoryAccounts";

        private string[] objectTypes;
        /// <summary>
        /// When null, the handler adds no enabled-state clause to the filter.
        /// </summary>
        private bool? enabledState;

        public string[] ObjectTypes
        {
            get { return objectTypes; }
            set { objectTypes = value; }
        }

        public bool? EnabledState
        {
            get { return enabledState; }
            set { enabledState = value; }
        }
    }
}
