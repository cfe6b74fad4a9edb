/*
 * Fetches one mobile devices policy by string Id. Model validation treats a null or empty Id as
 * invalid.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetMobileDevicesPolicyRequest : IRequest<ExchangeConfigurationObjectDto>
{
	/// <summary>
	/// Mobile Devices Policy ID
	/// </summary>
	[Required]
	public string Id { get; set; }
}
