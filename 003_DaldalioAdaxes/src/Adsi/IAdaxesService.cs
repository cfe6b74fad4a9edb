/*
 * Internal service contract extending IAdmService with a configuration set GUID, an Incomplete
 * flag, last known active managed domains, and remote object activation.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi
{
    internal interface IAdaxesService : IAdmService
    {
        Guid ConfigurationSetGuid { get; }
        bool Incomplete { get; }
        ICollection<string> LastKnownActiveManagedDomains { get; }

        object ActivateRemoteObject(Type objectType, string objectPartUri);
    }
}
