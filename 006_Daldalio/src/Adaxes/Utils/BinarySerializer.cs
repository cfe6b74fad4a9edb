/*
 * Turns objects into bytes and back with BinaryFormatter. Serializing null gives null, and the
 * object graph must be serializable.
 */
using System;
using System.Linq;

namespace Daldalio.Adaxes.Utils {
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;

    internal static class BinarySerializer {
        public static Byte[] Serialize(this Object obj) {
            if (obj == null) {
                return null;
            }

            using (var ms = new MemoryStream()) {
                var bf = new BinaryFormatter();
                bf.Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Copies data into a stream, rewinds it and casts the result. Data must not be null, and a
        /// stored type other than T throws InvalidCastException.
        /// </summary>
        public static T Deserialize<T>(this Byte[] data) {
            using (var ms = new MemoryStream()) {
                var bf = new BinaryFormatter();
                ms.Write(data, 0, data.Length);
                ms.Seek(0, SeekOrigin.Begin);
                return (T)bf.Deserialize(ms);
            }
        }
    }
}
