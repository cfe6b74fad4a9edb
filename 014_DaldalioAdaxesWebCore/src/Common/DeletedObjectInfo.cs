/*
 * Immutable holder for what is known about a deleted directory object: its last known parent, its
 * last known relative name and whether it is a configuration object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Daldalio.Adaxes.Web.Core.Common
{
    public class DeletedObjectInfo
    {
        public DeletedObjectInfo(string lastKnownParent, string lastKnownRdn, bool isConfigObject)
        {
            LastKnownParent = lastKnownParent;
            LastKnownRdn = lastKnownRdn;
            IsConfigObject = isConfigObject;
        }

        public string LastKnownParent { get; }
        public string LastKnownRdn { get; }
        public bool IsConfigObject { get; }
    }
}
