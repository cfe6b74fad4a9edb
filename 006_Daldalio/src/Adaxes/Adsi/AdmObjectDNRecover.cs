/*
 * Maps distinguished names back to one bound object's GUID while the object may be renamed or
 * moved. NotifyDNChanged records each DN the object leaves and rebinds its path to the new DN.
 * GetObjectIdForDN then returns the GUID for the current DN, any recorded earlier DN, or the DN
 * held at construction, and null for anything else.
 */
using Daldalio.Adaxes.Directory.Connectors;
using System;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi
{
    internal class AdmObjectDNRecover : IDirectoryObjectDNRecover
    {
        readonly IAdmObject admObject;
        readonly string initObjDn;

        /// <summary>
        /// Created only on the first recorded rename; names are compared case-insensitively.
        /// </summary>
        System.Collections.Generic.HashSet<string> prevDNs;

        public AdmObjectDNRecover(IAdmObject admObject)
        {
            this.admObject = admObject;
            if(this.admObject.ObjectInfo.Path.PathType == AdsPathType.DN)
            {
                initObjDn = this.admObject.ObjectInfo.Path.DN;
            }
        }

        public Guid? GetObjectIdForDN(string dn)
        {
            // Without a DN-based path or a known GUID there is nothing to match or report, so
            // every lookup returns null.
            if (this.admObject.ObjectInfo.Path.PathType != AdsPathType.DN)
            {
                return null;
            }
            if (this.admObject.ObjectInfo.ObjectGuid == Guid.Empty)
            {
                return null;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(dn, this.admObject.ObjectInfo.Path.DN))
            {
                return admObject.ObjectInfo.ObjectGuid;
            }
            if (prevDNs != null && prevDNs.Contains(dn))
            {
                return admObject.ObjectInfo.ObjectGuid;
            }

            // Still matches the construction-time DN even when the path changed without a rename
            // being recorded here.
            if (!string.IsNullOrEmpty(initObjDn) && StringComparer.OrdinalIgnoreCase.Equals(initObjDn, dn))
            {
                return admObject.ObjectInfo.ObjectGuid;
            }
            return null;
        }

        public void NotifyDNChanged(string originalDN, string newDN)
        {
            if (this.admObject.ObjectInfo.Path.PathType == AdsPathType.DN)
            {
                // Renames of other objects are ignored; only a change of this object's current DN
                // is recorded.
                if (StringComparer.OrdinalIgnoreCase.Equals(originalDN, this.admObject.ObjectInfo.Path.DN))
                {
                    if(prevDNs == null)
                    {
                        prevDNs = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    }
                    prevDNs.Add(originalDN);

                    Ldap.DN newObjDn = new Ldap.DN(newDN);
                    var directory = new Directory.ServerInfo.NtdsDirectoryIdentifier(Adsi.Utils.AdsiHelper.GetObjectReplicaServerName(newObjDn));
                    // The server is the replica for the new DN, but the old path's port is kept.
                    // For example, an old server of "dc1:636" gives "<replica>:636".
                    int? port = Directory.ServerInfo.NtdsDirectoryIdentifier.GetPort(admObject.ObjectInfo.Path.Server);
                    admObject.ObjectInfo.Path = new AdsPath(port.HasValue ?
                        $"{directory.ServerWithoutPort}:{port.Value}" : directory.Server, newDN);
                }
            }
        }
    }
}
