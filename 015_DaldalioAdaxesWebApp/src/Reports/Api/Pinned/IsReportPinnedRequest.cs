/*
 * Carries a report identifier, marked required for validation, to a MediatR handler that answers
 * with a boolean.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Reports.Api.Pinned;

public class IsReportPinnedRequest : IRequest<bool>
{
	[Required]
	public Guid ReportId { get; set; }
}
