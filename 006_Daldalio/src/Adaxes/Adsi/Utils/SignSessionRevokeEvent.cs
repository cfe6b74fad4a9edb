/*
 * Event-bus event that carries only the AdmObjectInfo passed to its constructor and exposes it
 * read-only.
 */
using Daldalio.Adaxes.Utils.EventBus;

namespace Daldalio.Adaxes.Adsi.Utils
{
    internal class SignSessionRevokeEvent : IEvent
    {
        public AdmObjectInfo ObjectInfo { get; }

        public SignSessionRevokeEvent(AdmObjectInfo objectInfo)
        {
            this.ObjectInfo = objectInfo;
        }
    }
}
