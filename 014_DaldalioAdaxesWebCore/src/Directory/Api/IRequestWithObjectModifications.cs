/*
 * Describes a request that changes an object through property modifications, a legacy M365 block
 * and photo bytes.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public interface IRequestWithObjectModifications
    {
        DirectoryPropertyModificationDto[] Properties { get; }

        [System.Obsolete("Add modifications to Properties for M365 related properties.")]
        M365PropertiesModificationLegacyDto M365 { get; }

        byte[] Photo { get; }
    }
}
