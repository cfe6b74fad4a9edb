/*
 * Holds the directory type and the synchronization IDs used to create an extending object; Create
 * reads both from the non-pipelined form of the given object. DirectoryType must be set at
 * initialization, while SynchronizationIds may also be assigned later.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ExtendingObjects.Sync;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Directory.ExtendingObjects
{
    internal class CreateExtendingObjectParams
    {
        public required DirectoryType DirectoryType { get; init; }

        public string[]? SynchronizationIds { get; set; }

        public static CreateExtendingObjectParams Create(IAdmObject obj)
        {
            obj = obj.AsNonPipelined();
            
            return new CreateExtendingObjectParams
            {
                DirectoryType = obj.DirectoryType,
                SynchronizationIds = ExtendingObjectSyncIds.Get(obj)
            };
        }
    }
}
