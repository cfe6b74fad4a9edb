/*
 * Contract for a store that records the objects related to an approval request and then reports
 * whether a given directory object, as a DTO or an interface, is one of them.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.Common;

#nullable disable

namespace Daldalio.Adaxes.Web.App.ApprovalRequests;

public interface IApprovalRequestRelatedObjectsCache
{
	void AddRelatedObjects(ApprovalRequestDto approval);
	bool IsRelatedObject(DirectoryObjectDto obj);
	bool IsRelatedObject(IDirectoryObject obj);
}
