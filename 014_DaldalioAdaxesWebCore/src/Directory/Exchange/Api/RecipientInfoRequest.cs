/*
 * Requests recipient information for one directory object, answered with an
 * ExchangeRecipientInfoDto.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class RecipientInfoRequest : DirectoryObjectRequestBase, IRequest<ExchangeRecipientInfoDto>
{
}
