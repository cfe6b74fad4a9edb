/*
 * Records which object classes an operation is allowed for, either as an all-classes flag or as a
 * set of class GUIDs, with Guid.Empty acting as the marker for all classes.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.AccessControl {
	internal class AllowedObjectTypesInfo {

		public AllowedObjectTypesInfo() {
		}

		/// <summary>
		/// The GUIDs are copied into this instance's own set; a null sequence leaves the set empty.
		/// </summary>
		public AllowedObjectTypesInfo(bool allowedForAll, IEnumerable<Guid> allowedFor) {

			this.allowedForAll = allowedForAll;

			if (allowedFor != null) {
				this.allowedFor.UnionWith(allowedFor);
			}
		}

		public bool AllowedForAll {
			get { return allowedForAll; }
		}

		public HashSet<Guid> AllowedFor {
			get { return allowedFor; }
		}

		public bool AllowedForAtLeastOne {
			get {
				return allowedForAll || allowedFor.Count > 0;
			}
		}

		/// <summary>
		/// Guid.Empty only sets the all flag and never enters the set, so adding Empty and then one
		/// real GUID gives AllowedForAll true and a set of one.
		/// </summary>
		public void AddAllowedObjectTypeGuid(Guid objectTypeGuid) {

			if (objectTypeGuid == Guid.Empty) {
				allowedForAll = true;
				return;
			}

			allowedFor.Add(objectTypeGuid);
		}

		public bool IsObjectTypeAllowed(Guid objectType) {

			if (AllowedForAll) {
				return true;
			}

			return allowedFor.Contains(objectType);
		}

		private bool allowedForAll = false;
		private readonly HashSet<Guid> allowedFor = new HashSet<Guid>();
	}
}
