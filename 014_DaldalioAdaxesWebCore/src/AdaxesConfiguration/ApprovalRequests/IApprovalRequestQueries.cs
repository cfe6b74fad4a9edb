/*
 * Asynchronous lookups driven by approval request query parameters, returning the directory
 * objects that made or processed the matching requests.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests
{
	public interface IApprovalRequestQueries
	{
		Task<DirectoryObjectDto[]> GetRequestorsAsync(ApprovalRequestQueryParamsDto parameters);

		Task<DirectoryObjectDto[]> GetProcessedByAsync(ApprovalRequestQueryParamsDto parameters);
	}
}
