/*
 * Asynchronously reports why Exchange auto-mapping cannot be enabled. It works either for a single
 * referenced directory object or for a batch of objects identified by key.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;


namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    /// <summary>
    /// Provides utilities for managing Exchange auto-mapping.
    /// </summary>
    public interface IExchangeAutoMappingUtils
    {
        Task<ExchangeAutoMappingCannotEnabledReason> GetAutoMappingCannotEnabledReason(DirectoryObjectReferenceDto directoryObjectReference);

        Task<ExchangeAutoMappingCannotEnabledReason[]> GetAutoMappingCannotEnabledReasons(DirectoryObjectKey[] keys);
    }
}
