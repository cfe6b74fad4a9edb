using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    /// <summary>
    /// Resolves a collections of the DirectoryObjectKey instances for the DirectoryObjectDto instances.
    /// </summary>
    public interface IDirectoryObjectKeyResolver
    {
        /// <summary>
        /// Resolves collection of the DirectoryObjectKey instances for the DirectoryObjectDto instances.
        /// The order of the resulting DirectoryObjectKey instances matches the order of the DirectoryObjectDto instances specified.
        /// </summary>
        IDictionary<DirectoryObjectKey, DirectoryObjectDto> ResolveObjectKeys(IList<DirectoryObjectKey> keys, CreateDirectoryObjectDtoParameters createObjectParams, bool searchTombstone = false);
        
        /// <summary>
        /// Resolves asynchronously collection of the DirectoryObjectKey instances for the DirectoryObjectDto instances.
        /// The order of the resulting DirectoryObjectKey instances matches the order of the DirectoryObjectDto instances specified.
        /// </summary>
        Task<IDictionary<DirectoryObjectKey, DirectoryObjectDto>> ResolveObjectKeysAsync(IList<DirectoryObjectKey> keys, CreateDirectoryObjectDtoParameters createObjectParams, bool searchTombstone = false);
    }
}
