/*
 * Collects the objects related to approval requests and tests whether an object is one of them,
 * accepting either a directory object DTO or a directory object.
 */
using Microsoft.Extensions.Logging;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests
{
	public interface IApprovalRequestRelatedObjectsCache
	{
		void AddRelatedObjects(ApprovalRequestDto approval);
		bool IsRelatedObject(DirectoryObjectDto obj);
		bool IsRelatedObject(IDirectoryObject obj);
	}
}
