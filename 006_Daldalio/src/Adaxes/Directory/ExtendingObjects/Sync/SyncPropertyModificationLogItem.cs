/*
 * JSON record of one property modification under one-letter keys: the property name, hashes of its
 * values and a ModifyTimestamp. Serialize and TryParse round-trip it through
 * JsonSerializationHelper, and TryParse reports success through its bool result.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Directory.ExtendingObjects.Sync
{
    internal class SyncPropertyModificationLogItem
    {
        [JsonPropertyName("p")]
        public string Property { get; set; }

        [JsonPropertyName("v")]
        public long[] ValueHashes { get; set; }

        [JsonPropertyName("t")]
        public ModifyTimestamp Timestamp { get; set; }

        public string Serialize()
        {
            return JsonSerializationHelper.Serialize(this);
        }

        public static bool TryParse(string str, out SyncPropertyModificationLogItem item)
        {
            return JsonSerializationHelper.TryDeserialize(str, out item);
        }
    }
}
