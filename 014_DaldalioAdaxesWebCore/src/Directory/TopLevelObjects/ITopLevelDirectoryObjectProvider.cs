/*
 * Reads top-level directory objects for browsing or for search, limited to allowed domains. It
 * also reports directory types and builds a descendants search scope from criteria.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using System.Collections.Generic;


namespace Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects
{
    /// <summary>
    /// Provides simple accessor to top level directory objects (e.g. Domains and Configuration Containers).
    /// </summary>
    public interface ITopLevelDirectoryObjectProvider
    {
        DirectoryTypes GetDirectoryTypes();

        IList<TopLevelDirectoryObject> GetForBrowse(IList<string> allowedDomains);

        IList<TopLevelDirectoryObject> GetForSearch(
            string defaultDomain,
            IList<string> allowedDomains);

        /// <summary>
        /// The default domain and the domain list are optional and both default to null.
        /// </summary>
        DirectorySearchScopeDto CreateDescendantsSearchScope(
            CriteriaDto criteria,
            string defaultDomain = null, string[] domains = null);
    }
}
