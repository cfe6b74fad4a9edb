/*
 * A directory object that holds approval requests: it fetches a single request by Guid, or returns
 * a searcher built from query parameters rather than finished results.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests
{
	public interface IApprovalRequestContainer : IDirectoryObject
	{
		IApprovalRequest GetApprovalRequest(Guid id);
		IDirectorySearcher FindApprovalRequests(ApprovalRequestQueryParamsDto parameters);
	}
}
