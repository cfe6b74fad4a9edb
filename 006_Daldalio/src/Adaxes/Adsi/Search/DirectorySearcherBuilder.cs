/*
 * A fluent wrapper around one DirectorySearcher. Each setter writes to that searcher, directly or
 * through its SearchParameters, and returns the same builder, so calls can be chained. The static
 * Default, Everywhere and WithParameters methods give preset starting points. Build hands back the
 * wrapped instance itself, not a copy, so later builder calls still change a searcher that has
 * already been returned.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Search
{
    /// <summary>
    /// Holds no state of its own beyond the wrapped searcher; the constructors forward to the
    /// matching DirectorySearcher constructors, so a pipelined builder without a client context
    /// fails at once.
    /// </summary>
    internal class DirectorySearcherBuilder
    {
        private readonly DirectorySearcher searcher;

        public DirectorySearcherBuilder()
        {
            searcher = new DirectorySearcher();
        }

        public DirectorySearcherBuilder(ClientContext clientContext, bool pipelined)
        {
            searcher = new DirectorySearcher(clientContext, pipelined);
        }

        public DirectorySearcherBuilder(SearchParameters searchParameters, ClientContext clientContext, bool pipelined)
        {
            searcher = new DirectorySearcher(searchParameters, clientContext, pipelined);
        }

        /// <summary>
        /// Returns the same searcher on every call; two Build calls on one builder yield one shared
        /// object.
        /// </summary>
        public DirectorySearcher Build()
        {
            return searcher;
        }

        /// <summary>
        /// Stores the path unchanged, unlike the string overload below.
        /// </summary>
        public DirectorySearcherBuilder BaseObjectPath(AdsPath value)
        {
            searcher.SearchParameters.BaseObjectPath = value;
            return this;
        }

        /// <summary>
        /// Goes through the searcher's string setter. A valid DN becomes an "Adaxes" path in the
        /// DN's domain, and any other string is parsed as a full ADsPath.
        /// </summary>
        public DirectorySearcherBuilder BaseObjectPath(string value)
        {
            searcher.BaseObjectPath = value;
            return this;
        }

        public DirectorySearcherBuilder Criteria(Directory.Criteria.Criteria value)
        {
            searcher.Criteria = value;
            return this;
        }

        public DirectorySearcherBuilder PageSize(int value)
        {
            searcher.PageSize = value;
            return this;
        }

        /// <summary>
        /// Replaces the whole list; a null array leaves it empty.
        /// </summary>
        public DirectorySearcherBuilder PropertiesToLoad(params string[] value)
        {
            searcher.SetPropertiesToLoad(value);
            return this;
        }

        /// <summary>
        /// Appends to the current list instead of replacing it, and does nothing for a null or
        /// empty array.
        /// </summary>
        public DirectorySearcherBuilder AddPropertiesToLoad(params string[] value)
        {
            if (!value.IsNullOrEmpty())
            {
                searcher.SearchParameters.PropertiesToLoad.AddRange(value);
            }

            return this;
        }

        /// <summary>
        /// Replaces any earlier synchronization setting with a new one built from the cookie and
        /// options.
        /// </summary>
        public DirectorySearcherBuilder DirSync(byte[] cookie, AdmDirectorySynchronizationOptions options = AdmDirectorySynchronizationOptions.None)
        {
            searcher.SearchParameters.DirectorySynchronization = new AdmDirectorySynchronization(options, cookie);
            return this;
        }

        public DirectorySearcherBuilder DoNotLoadProperties()
        {
            // "1.1" is the LDAP selector that asks for no attributes, so only the entries
            // themselves come back.
            searcher.SetPropertiesToLoad(new[] { "1.1" });
            return this;
        }

        public DirectorySearcherBuilder ReferralChasing(ADS_CHASE_REFERRALS_ENUM value)
        {
            searcher.ReferralChasing = value;
            return this;
        }

        public DirectorySearcherBuilder Scope(ADS_SCOPEENUM value)
        {
            searcher.SearchScope = value;
            return this;
        }

        public DirectorySearcherBuilder AttributeScope(string value)
        {
            searcher.AttributeScopeQuery = value;
            // The attribute query and base scope are set together. A later Scope call would
            // overwrite the base scope.
            searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
            return this;
        }

        public DirectorySearcherBuilder VirtualRoot(bool value = true)
        {
            searcher.VirtualRoot = value;
            return this;
        }

        public DirectorySearcherBuilder DoNotCacheResults()
        {
            searcher.CacheResults = false;
            return this;
        }

        public DirectorySearcherBuilder Sort(AdmSortOption value)
        {
            searcher.Sort = value;
            return this;
        }

        public DirectorySearcherBuilder VirtualListView(AdmDirectoryVirtualListView value)
        {
            searcher.VirtualListView = value;
            return this;
        }

        public DirectorySearcherBuilder PagingInfo(AdmSearchPagingInfo value)
        {
            searcher.PagingInfo = value;
            return this;
        }

        public DirectorySearcherBuilder SizeLimit(int value)
        {
            searcher.SearchParameters.SizeLimit = value;
            return this;
        }

        public DirectorySearcherBuilder Tombstone(bool value = true)
        {
            searcher.SearchParameters.Tombstone = value;
            return this;
        }

        public DirectorySearcherBuilder DNRecover(Directory.Connectors.IDirectoryObjectDNRecover value)
        {
            searcher.SearchParameters.DNRecover = value;
            return this;
        }

        public DirectorySearcherBuilder SecurityMasks(ADS_SECURITY_INFO_ENUM value)
        {
            searcher.SearchParameters.SecurityMasks = value;
            return this;
        }

        public DirectorySearcherBuilder SearchResultSourceFactory(ISearchResultSourceFactory value)
        {
            searcher.SearchParameters.SearchResultSourceFactory = value;
            return this;
        }

        public static DirectorySearcherBuilder Default(ManagedDomain domain)
        {
            return Default(new AdsPath(domain.Name, domain.DefaultNamingContext));
        }

        public static DirectorySearcherBuilder Default(AdsPath baseObjectPath)
        {
            return Default(null, false, baseObjectPath);
        }

        public static DirectorySearcherBuilder Default(ClientContext clientContext, bool pipelined, AdsPath baseObjectPath)
        {
            var builder = new DirectorySearcherBuilder(clientContext, pipelined);
            // BaseObjectPath must run before PageSize here, because the page size is looked up
            // from the base path already stored in the search parameters.
            builder.BaseObjectPath(baseObjectPath)
                .PageSize(AdsiHelper.GetServerMaxPageSize(builder.searcher.SearchParameters.BaseObjectPath))
                .ReferralChasing(ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE);
            return builder;
        }

        public static DirectorySearcherBuilder Everywhere()
        {
            return Everywhere(null, false);
        }

        public static DirectorySearcherBuilder Everywhere(ClientContext clientContext, bool pipelined)
        {
            // Searches from the virtual root with a fixed page size of 500 and VirtualRoot
            // enabled. The server's page size is not queried here.
            return new DirectorySearcherBuilder(clientContext, pipelined)
                .BaseObjectPath(DirectorySearcher.GetVirtualRootSearchPath())
                .PageSize(500)
                .ReferralChasing(ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                .VirtualRoot();
        }

        public static DirectorySearcherBuilder WithParameters(SearchParameters searchParameters)
        {
            return WithParameters(searchParameters, null, false);
        }

        /// <summary>
        /// A null searchParameters fails with ArgumentNullException in the DirectorySearcher
        /// constructor.
        /// </summary>
        public static DirectorySearcherBuilder WithParameters(SearchParameters searchParameters, ClientContext clientContext, bool pipelined)
        {
            return new DirectorySearcherBuilder(searchParameters, clientContext, pipelined);
        }
    }
}
