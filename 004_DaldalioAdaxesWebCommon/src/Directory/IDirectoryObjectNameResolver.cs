using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Directory.Search;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    /// <summary>
    /// Resolves user-typed names within a search scope. There is one result per name, so ambiguous
    /// or unmatched names can be reported.
    /// </summary>
    public interface IDirectoryObjectNameResolver
    {
        /// <summary>
        /// Resolves names to directory objects.
        /// </summary>
        /// <param name="names">Object names to resolve.</param>
        /// <param name="searchScope">Search scope.</param>
        /// <param name="createObjectParams">Parameters for object creation.</param>
        /// <returns>Array of results.</returns>
        Task<ResolveDirectoryObjectNameResult[]> ResolveObjectNamesAsync(string[] names, DirectorySearchScope searchScope, CreateDirectoryObjectParameters createObjectParams);
    }
}
