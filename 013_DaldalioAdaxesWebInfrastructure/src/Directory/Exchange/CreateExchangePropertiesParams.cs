/*
 * Holds three optional, init-only values (recipient info, a linked master account reference and a
 * directory object) so they can be passed together as one parameter object.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Exchange
{
    public class CreateExchangePropertiesParams
    {
        public ExchangeRecipientInfoDto? RecipientInfo { get; init; }
        public DirectoryObjectReferenceDto? LinkedMasterAccount { get; init; }
        public IDirectoryObject? Object { get; init; }
    }
}
