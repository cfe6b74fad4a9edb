/*
 * Declares per-object permission queries for one trustee SID: whether the object can be moved,
 * renamed or deleted, and which child types may be created or restored, which properties may be
 * modified and which extended rights are granted.
 */
using System;

using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.AccessControl
{
    public interface IAllowedOperationsInfoProvider
    {
        bool CanObjectBeMoved(IAdmObject targetObject, Sid trusteeSid);

        bool CanObjectBeRenamed(IAdmObject targetObject, Sid trusteeSid);

        string[] GetObjectTypesAllowedToBeCreated(IAdmObject targetObject, Sid trusteeSid);

        string[] GetPropertiesAllowedToBeModified(IAdmObject targetObject, Sid trusteeSid);

        Guid[] GetGrantedExtendedRights(IAdmObject targetObject, Sid trusteeSid);

        /// <summary>
        /// Unlike the other checks, this takes a deleteAsSubtree flag, so callers must say which
        /// kind of deletion they ask about.
        /// </summary>
        bool CanObjectBeDeleted(IAdmObject targetObject, Sid trusteeSid, bool deleteAsSubtree);

        string[] GetObjectTypesAllowedToBeRestored(IAdmObject targetObject, Sid trusteeSid);
    }
}
