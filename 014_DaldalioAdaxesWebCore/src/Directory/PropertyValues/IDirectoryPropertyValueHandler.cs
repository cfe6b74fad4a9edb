/*
 * One link in a chain of property value handlers: each reads requested property values for a
 * directory object or applies modifications to it, and exposes the following handler through Next.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Dto;


namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues
{
    public interface IDirectoryPropertyValueHandler
    {
        IDirectoryPropertyValueHandler Next { get; }

        Task<GetPropertyValuesResultDto> GetValuesAsync(IDirectoryObject obj, ISet<string> properties);

        void SetModifications(
            IDictionary<string, DirectoryPropertyModificationDto> modifications,
            IDirectoryObject obj);
    }
}
