using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    /// <summary>
    /// Resolves directory object names.
    /// </summary>
    public interface IDirectoryObjectNameResolver
    {
        /// <summary>
        /// Resolves the directory object names.
        /// The order of the result items in the collection is matches the order of the input items in the specified collection names.
        /// </summary>
        Task<ResolveDirectoryObjectNameResult[]> ResolveObjectNamesAsync(string[] names, DirectorySearchScopeDto searchScope, CreateDirectoryObjectDtoParameters createObjectParams);
    }
}
