/*
 * Request for PSS WinLogon initial data, carrying the client's Accept-Language header; the
 * response may be null.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.App.Common.Dto;

namespace Daldalio.Adaxes.Web.App.Common.Api
{
	public class GetPssWinLogonInitialDataRequest : IRequest<PssWinLogonInitialData?>
	{
		[FromHeader(Name = "Accept-Language")]
		public string? AcceptLanguage { get; set; }
	}
}
