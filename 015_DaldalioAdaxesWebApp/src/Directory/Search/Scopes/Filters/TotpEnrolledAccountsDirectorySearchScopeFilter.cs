using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
   /// <summary>
   /// A directory search scope filter that matches accounts enrolled for TOTP authentication.
   /// </summary>
   public class TotpEnrolledAccountsDirectorySearchScopeFilter : DirectorySearchScopeFilter
   {
      #region public fields

      /// <summary>
      /// Gets the filter typename extension.
      /// </summary>
      public const string TypeName = "TotpEnrolledAccounts";

      #endregion

      #region .ctor

      /// <summary>
      /// Initializes a new instance of the <see cref="TotpEnrolledAccountsDirectorySearchScopeFilter" /> class.
      /// </summary>
      public TotpEnrolledAccountsDirectorySearchScopeFilter()
      {
      }

      #endregion
   }
}
