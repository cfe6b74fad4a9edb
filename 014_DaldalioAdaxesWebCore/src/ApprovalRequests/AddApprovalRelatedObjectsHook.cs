/*
 * Registers each approval request DTO's related objects in a shared cache as soon as the DTO is
 * created, and passes every other directory object DTO through untouched.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Utils;
using DirectoryObjectTypeCode = Daldalio.Adaxes.Models.Directory.DirectoryObjectTypeCode;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests;

[ServiceRegistration(typeof(IDirectoryObjectDtoCreationHook))]
public class AddApprovalRelatedObjectsHook : IDirectoryObjectDtoCreationHook
{
    private readonly IApprovalRequestRelatedObjectsCache cache;

    public AddApprovalRelatedObjectsHook(IApprovalRequestRelatedObjectsCache cache)
    {
        this.cache = cache;
    }

    public DirectoryObjectDto OnCreated(DirectoryObjectDto obj)
    {
        ExceptionHelper.ThrowIfNull(obj, nameof(obj));

        // Any DTO with the approval-request type code is cast to ApprovalRequestDto, so a DTO of
        // another class with that code would throw InvalidCastException here.
        if (obj.ObjectTypeCode == DirectoryObjectTypeCode.ApprovalRequest)
        {
            cache.AddRelatedObjects((Models.ServiceConfiguration.ApprovalRequests.ApprovalRequestDto)obj);
        }

        // The same instance is returned, so the hook never replaces the DTO it was given.
        return obj;
    }

}
