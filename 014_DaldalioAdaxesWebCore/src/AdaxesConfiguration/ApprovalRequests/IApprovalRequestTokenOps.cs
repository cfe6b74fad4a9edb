/*
 * Works with approval requests identified by a string token instead of an object. It reads process
 * status, building directory object DTOs with the given parameters, and approves or denies with a
 * reason.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests
{
	public interface IApprovalRequestTokenOps
	{
		Task<ApprovalRequestProcessStatusDto> GetProcessStatusAsync(string requestToken, CreateDirectoryObjectDtoParameters createObjectParams);
		Task ApproveRequestAsync(string requestToken, string reason);
		Task DenyRequestAsync(string requestToken, string reason);
	}
}
