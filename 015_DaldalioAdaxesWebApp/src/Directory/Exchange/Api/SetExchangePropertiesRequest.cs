/*
 * Submits changes to Exchange properties for a directory object; the handler answers with an
 * OperationResult.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Api;

public class SetExchangePropertiesRequest : DirectoryObjectRequestBase, IRequest<OperationResult>
{
    /// <summary>
    /// Validation rejects the request if no modifications are supplied.
    /// </summary>
    [Required]
    public ExchangePropertiesDto Modifications { get; set; }

    public string SessionId { get; set; }
}
