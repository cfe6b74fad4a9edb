using MediatR;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
	public class GetExchangeServerVersionsRequest : IRequest<ExchangeVersion[]>
	{
		public DirectoryObjectKey[] DirectoryObjects
		{
			get;
			set;
		}

		/// <summary>
		/// Compute desired version only from recipient servers versions
		/// </summary>
		public bool ReturnRecipientVersionsOnly
		{
			get;
			set;
		}
	}
}
