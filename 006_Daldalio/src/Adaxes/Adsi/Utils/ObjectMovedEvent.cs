/*
 * Event-bus message carrying the info of an object that was moved.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils.EventBus;

namespace Daldalio.Adaxes.Adsi.Utils;

internal class ObjectMovedEvent : IEvent
{
    public ObjectMovedEvent(AdmObjectInfo objectInfo)
    {
        ObjectInfo = objectInfo;
    }

    public AdmObjectInfo ObjectInfo { get; }
}
