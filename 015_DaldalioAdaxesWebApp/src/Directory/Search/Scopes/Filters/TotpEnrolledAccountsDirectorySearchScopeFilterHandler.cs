/*
 * Registers a search-scope filter handler that turns a
 * TotpEnrolledAccountsDirectorySearchScopeFilter into one constant setter. That setter supplies
 * both an LDAP string that narrows candidate accounts and a
 * DirectorySearchResultTotpEnrolledFilter for the results. The setter returns a match-nothing
 * filter when the context reports the user type as unreadable. No domaindns-specific setter is
 * created.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.DirectoryServices;
using Daldalio.Adaxes.Web.App.Directory.Dal;
using Daldalio.Adaxes.Web.Common.Directory.Search.Scopes.Filters;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
   /// <summary>
   /// A handler that handles <see cref="TotpEnrolledAccountsDirectorySearchScopeFilter"/>.
   /// </summary>
   [ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
   public class TotpEnrolledAccountsDirectorySearchScopeFilterHandler : DirectorySearchScopeFilterHandler<TotpEnrolledAccountsDirectorySearchScopeFilter>
   {
      /// <summary>
      /// Creates filter setters for a given filter instance.
      /// </summary>
      /// <param name="filter">Non-null filter.</param>
      /// <param name="resolvedLdapFilter">A resolved ldap-filter.</param>
      /// <param name="context">Non-null context.</param>
      /// <returns>a set of filter setters.</returns>
      protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(
         TotpEnrolledAccountsDirectorySearchScopeFilter filter, 
         string resolvedLdapFilter,
         ICreateDirectorySearcherContext context)
      {
         // A single setter receives the already resolved LDAP filter as its additional filter.
         return new IDirectorySearchScopeFilterSetter[] { new TotpEnrolledAccountsDirectorySearchScopeFilterSetter(filter, resolvedLdapFilter, context) };
      }

      /// <summary>
      /// Creates a specific setter for domaindns searcher.
      /// </summary>
      /// <param name="filter">Non-null filter.</param>
      /// <param name="resolvedLdapFilter">A resolved ldap-filter.</param>
      /// <param name="context">Non-null context.</param>
      /// <returns>A setter for domaindns searcher.</returns>
      protected override IDirectorySearchScopeFilterSetter CreateDomainDnsFilterSetter(
         TotpEnrolledAccountsDirectorySearchScopeFilter filter, 
         string resolvedLdapFilter,
         ICreateDirectorySearcherContext context)
      {
         // Null here means no domaindns setter is supplied for this filter.
         return null;
      }

      private class TotpEnrolledAccountsDirectorySearchScopeFilterSetter : ConstantDirectorySearchScopeFilterSetter
      {
         public TotpEnrolledAccountsDirectorySearchScopeFilterSetter(
            TotpEnrolledAccountsDirectorySearchScopeFilter filter,
            string additionalLdapFilter,
            ICreateDirectorySearcherContext createSearcherContext)
            : base(filter, additionalLdapFilter, createSearcherContext)
         {
         }

         protected override string BuildLdapFilterCore(IBuildLdapFilterContext buildFilterContext)
         {
            if (buildFilterContext == null)
            {
               throw new ArgumentNullException("buildFilterContext");
            }

            // Every object has objectClass, so the negated presence test matches nothing, and an
            // unreadable user type yields no results instead of an error.
            if (!buildFilterContext.IsObjectTypeReadable("user"))
            {
               return "(!(objectClass=*))";
            }

            // This requires the fixed sAMAccountType value. It also requires either no
            // msExchRecipientTypeDetails or a value that shares no bits with the mask under the
            // bitwise-OR rule. The string itself holds no enrollment test.
            return "(&(sAMAccountType=805306368)(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))";
         }

         /// <summary>
         /// This result filter is returned along with the LDAP string, so the search is not
         /// narrowed by the LDAP clause alone.
         /// </summary>
         protected override DirectorySearchResultFilter GetSearchResultFilter()
         {
            return new DirectorySearchResultTotpEnrolledFilter();
         }
      }
   }
}
