/*
 * Event-bus message carrying the info of an object that was deleted.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils.EventBus;

namespace Daldalio.Adaxes.Adsi.Utils;

internal class ObjectDeletedEvent : IEvent
{
    public ObjectDeletedEvent(AdmObjectInfo objectInfo)
    {
        ObjectInfo = objectInfo;
    }

    public AdmObjectInfo ObjectInfo { get; }
}
