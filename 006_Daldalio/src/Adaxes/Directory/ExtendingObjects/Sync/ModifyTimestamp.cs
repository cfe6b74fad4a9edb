/*
 * Orders modifications by a timestamp and a USN: timestamps compare first and the USN breaks ties,
 * so (5, 9) < (6, 1) and (6, 1) < (6, 2). Equality and the hash both use the two fields, so equal
 * values behave as one dictionary key. The one-letter JSON names keep serialized log items short.
 */
using System;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Directory.ExtendingObjects.Sync
{
    internal readonly struct ModifyTimestamp : IEquatable<ModifyTimestamp>, IComparable<ModifyTimestamp>
    {
        /// <summary>
        /// Both fields are zero; this is not the minimum if negative values occur.
        /// </summary>
        public static readonly ModifyTimestamp Zero = new(0, 0);

        [JsonPropertyName("t")]
        public long Timestamp { get; }

        [JsonPropertyName("u")]
        public long Usn { get; }

        /// <summary>
        /// Lets the JSON deserializer set the get-only properties through the constructor;
        /// parameter names must match the property names.
        /// </summary>
        [JsonConstructor]
        public ModifyTimestamp(long timestamp, long usn)
        {
            Timestamp = timestamp;
            Usn = usn;
        }

        public static bool operator ==(ModifyTimestamp left, ModifyTimestamp right) => left.Equals(right);
        public static bool operator !=(ModifyTimestamp left, ModifyTimestamp right) => !left.Equals(right);

        public static bool operator >(ModifyTimestamp left, ModifyTimestamp right) => left.CompareTo(right) > 0;
        public static bool operator <(ModifyTimestamp left, ModifyTimestamp right) => left.CompareTo(right) < 0;

        public static bool operator >=(ModifyTimestamp left, ModifyTimestamp right) => left.CompareTo(right) >= 0;
        public static bool operator <=(ModifyTimestamp left, ModifyTimestamp right) => left.CompareTo(right) <= 0;

        /// <summary>
        /// A nonzero timestamp comparison decides the order; only equal timestamps fall through to
        /// the USN.
        /// </summary>
        public int CompareTo(ModifyTimestamp other)
        {
            int result = Timestamp.CompareTo(other.Timestamp);
            if (result != 0)
            {
                return result;
            }

            return Usn.CompareTo(other.Usn);
        }

        public bool Equals(ModifyTimestamp other)
        {
            return Timestamp == other.Timestamp && Usn == other.Usn;
        }

        public override bool Equals(object obj)
        {
            if (obj is ModifyTimestamp item)
            {
                return Equals(item);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Timestamp, Usn);
        }
    }
}
