/*
 * Generic MediatR request for configuration objects of type T, answered with an array of T, for
 * the listed directory objects.
 */
using MediatR;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
	public class GetExchangeConfigurationObjectsRequest<T> : IRequest<T[]>
		where T : ExchangeConfigurationObjectDto
	{
		public DirectoryObjectKey[] DirectoryObjects
		{
			get;
			set;
		}
	}
}
