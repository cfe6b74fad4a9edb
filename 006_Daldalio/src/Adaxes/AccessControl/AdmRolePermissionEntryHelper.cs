using System;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.AccessControl {
	/// <summary>
	/// Helpers shared by the pipelined and non-pipelined role permission entries.
	/// </summary>
	internal static class AdmRolePermissionEntryHelper {
		/// <summary>
		/// Stores a GUID given as a string (any format <see cref="Guid(string)"/> reads, for example
		/// "{00000000-0000-0000-0000-000000000000}") as its 16 raw bytes. A null or empty string
		/// stores the empty GUID, which the getters read back as
		/// "{00000000-0000-0000-0000-000000000000}".
		/// </summary>
		/// <exception cref="FormatException"><paramref name="value"/> is not a GUID.</exception>
		public static void PutStringAsGuid(IADs entry, string attributeName, string value) {
			if (entry == null) {
				throw new ArgumentNullException("entry");
			}

			Guid guid = String.IsNullOrEmpty(value) ? Guid.Empty : new Guid(value);
			entry.Put(attributeName, guid.ToByteArray());
		}
	}
}
