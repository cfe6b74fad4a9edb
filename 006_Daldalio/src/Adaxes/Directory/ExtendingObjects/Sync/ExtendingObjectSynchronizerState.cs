/*
 * Resumable progress of the synchronizer, stored as JSON in a per-service file by the task manager
 * client. It holds per-domain progress for each directory type, with the last changed USN and
 * source anchors, a legacy created-USN mark and two byte-array change cookies.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Directory.ExtendingObjects.Sync
{
    internal class ExtendingObjectSynchronizerState
    {
        public DomainDataDto[] OnPremiseDomains { get; set; }
        public DomainDataDto[] AzureADDomains { get; set; }

        public long LastProcessedLegacyCreatedUsn { get; set; }

        public byte[] ChangeSyncIdCookies { get; set; }
        public byte[] ChangeSyncPropertiesCookies { get; set; }

        public class DomainDataDto
        {
            public string Domain { get; set; }
            public string Dc { get; set; }
            public long LastUsnChanged { get; set; }
            public string[] SourceAnchors { get; set; }
        }
    }
}
