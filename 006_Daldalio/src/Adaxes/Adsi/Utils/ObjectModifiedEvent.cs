/*
 * Event-bus message naming a modified object and the attributes changed on it.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils.EventBus;

namespace Daldalio.Adaxes.Adsi.Utils;

internal class ObjectModifiedEvent : IEvent
{
    public ObjectModifiedEvent(AdmObjectInfo objectInfo, ICollection<string> modifiedAttributes)
    {
        this.ObjectInfo = objectInfo;
        // The attributes are copied into a case-insensitive set, so names that differ only in case
        // count once; a null collection throws.
        this.ModifiedAttributes = new HashSet<string>(modifiedAttributes, StringComparer.OrdinalIgnoreCase);
    }

    public AdmObjectInfo ObjectInfo { get; }

    public HashSet<string> ModifiedAttributes { get; }
}
