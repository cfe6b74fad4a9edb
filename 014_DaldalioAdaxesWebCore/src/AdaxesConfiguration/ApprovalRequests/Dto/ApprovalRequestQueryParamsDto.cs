/*
 * Holds the filter API clients send to select approval requests: the query type and request state,
 * plus an optional period, date range, initiator GUID and processor GUID. ApprovalRequestQueries
 * passes it to FindApprovalRequests.
 */
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto
{
	public class ApprovalRequestQueryParamsDto
	{
		public ApprovalRequestQueryType Type { get; set; }
		public ApprovalRequestState RequestState { get; set; }
		public ApprovalRequestTimePeriod? Period { get; set; }
		public DateRangeDto? DateRange { get; set; }
		public Guid? Initiator { get; set; }
		public Guid? ProcessedBy { get; set; }
	}
}
