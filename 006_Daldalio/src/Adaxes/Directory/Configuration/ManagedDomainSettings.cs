/*
 * Captures a managed domain's uSNChanged, display name and source-anchor attribute names at
 * construction so later code can tell whether the directory object has changed since. IsUpToDate
 * rereads uSNChanged and reports the settings as current only when it still equals the stored
 * value.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Configuration
{
    internal abstract class ManagedDomainSettings
    {
        private static readonly string[] defaultSourceAnchors = new string[] { "msDS-SourceAnchor", "mS-DS-ConsistencyGuid" };

        private readonly long lastKnownUsnChanged;
        private readonly string displayName;
        private readonly string[] sourceAnchors;

        protected ManagedDomainSettings(IAdmManagedDomain admManagedDomain)
        {
            lastKnownUsnChanged = ReadUsnChanged(admManagedDomain);
            displayName = admManagedDomain.DisplayName;
            // A null result from GetAttributeValues falls back to msDS-SourceAnchor and
            // mS-DS-ConsistencyGuid; the other constructor applies the same default to a null
            // argument.
            sourceAnchors = AdsiHelper.GetAttributeValues<string>((IAdmObject)(object)admManagedDomain, "adm-SourceAnchors", false) ?? defaultSourceAnchors;
        }

        protected ManagedDomainSettings(long lastKnownUsnChanged, string displayName, string[] sourceAnchors)
        {
            this.lastKnownUsnChanged = lastKnownUsnChanged;
            this.displayName = displayName;
            this.sourceAnchors = sourceAnchors ?? defaultSourceAnchors;
        }

        public long LastKnownUsnChanged => lastKnownUsnChanged;

        public string DisplayName => displayName;

        public virtual bool IsUpToDate(IAdmManagedDomain admManagedDomain)
        {
            long actualUsnChanged = ReadUsnChanged(admManagedDomain);
            return lastKnownUsnChanged == actualUsnChanged;
        }

        public string[] GetSourceAnchors() => sourceAnchors;

        private static long ReadUsnChanged(IAdmManagedDomain admManagedDomain) => AdsiHelper.GetLargeIntegerValue((IAdmObject)(object)admManagedDomain, "uSNChanged");
    }
}
