/*
 * Context handed to scope handlers when they build searchers. It supplies the backend root, the
 * object provider and domain and criteria helpers. It can also create searchers and add
 * app-specific restrictions to criteria for a base DN.
 */
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Utils;


namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    using Criteria = Daldalio.Adaxes.Directory.Criteria.Criteria;
    public interface ICreateDirectorySearcherContext
    {
        /// <summary>
        /// Gets a directory object accessor to the backend security context.
        /// </summary>
        Common.IDirectoryObject BackendRootDse { get; }

        /// <summary>
        /// Gets accessor to directory objects.
        /// </summary>
        Common.IDirectoryObjectProvider DirectoryObjectProvider { get; }

        IManagedDomainsUtils ManagedDomainsUtils { get; }

        ICriteriaUtils CriteriaUtils { get; }
        
        /// <summary>
        /// Unlike the factory's overloads, this one has no defaults and no object-creation
        /// parameters.
        /// </summary>
        IDirectorySearcher CreateSearcher(
            DirectorySearchScopeDto scope,
            string objectName,
            IDirectorySearchSession session,
            CreateSearcherOptions options);

        /// <summary>
        /// Returns the criteria to use in place of the given ones for the given base DN.
        /// </summary>
        Criteria ApplyAppSpecificRestrictions(Criteria criteria, string baseObjectDN);
    }
}
