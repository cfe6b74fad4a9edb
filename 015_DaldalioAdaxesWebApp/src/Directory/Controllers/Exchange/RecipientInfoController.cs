/*
 * Serves a read-only endpoint that returns the Exchange recipient details of one directory object.
 * It loads the object through the base class, views it as an Exchange recipient, and wraps the
 * recipient info in a REST DTO.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange
{
    [Route("api/directoryObjects/exchange/recipientInfo")]
    public class RecipientInfoController : ExchangeController
    {
        public RecipientInfoController(
            IDirectoryObjectProvider directoryObjectProvider,
            IAppConfigurationRestrictor configurationRestrictor,
            IDirectoryOperationExecutor operationExecutor)
            : base(directoryObjectProvider, configurationRestrictor, operationExecutor)
        {
        }

        [HttpGet]
        public async Task<ExchangeRecipientInfoRestApiDto> RecipientInfo(DirectoryObjectKey directoryObject)
        {
            EnsureThatNotNull(directoryObject, "directoryObject");
            var dirObj = await GetDirectoryObjectAsync(directoryObject);

            var mbx = dirObj.As<IExchangeRecipientOps>();
            // The info is read synchronously from the recipient view. Unlike the mailbox actions,
            // no configuration restrictor is checked before it is returned.
            var recipientInfo = mbx.GetRecipientInfo();

            return new ExchangeRecipientInfoRestApiDto(recipientInfo);
        }
    }
}
