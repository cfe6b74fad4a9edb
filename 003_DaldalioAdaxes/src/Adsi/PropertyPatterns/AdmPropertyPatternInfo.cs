/*
 * Holds a read-only snapshot of one property pattern: its name, description, disabled flag, object
 * types and the item array that the merger walks in Add.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Adsi.PropertyPatterns {

	[Serializable]
	internal class AdmPropertyPatternInfo : IAdmPropertyPatternInfo {

		private string fullName;
		private string description;
		private bool disabled;
		private string objectType;
		private string additionalObjectType;
		private IAdmPropertyPatternItemInfo[] items;

		public AdmPropertyPatternInfo(string fullName, string description, bool disabled, string objectType, string additionalObjectType,
				IAdmPropertyPatternItemInfo[] items) {
			this.fullName = fullName;
			this.description = description;
			this.disabled = disabled;
			this.objectType = objectType;
			this.additionalObjectType = additionalObjectType;
			this.items = items;
		}

		public string FullName {
			get { return fullName; }
		}

		public string Description {
			get {
				// A null description is not returned. It becomes a not-in-cache exception for
				// description, and AdditionalObjectType does the same for
				// adm-AdditionalObjectType. The other getters return null unchanged.
				if (description == null) {
					throw new PropertyNotInCacheExceptionBuilder("description").CreateException();
				}
				else {
					return description;
				}
			}
		}

		public bool Disabled {
			get { return disabled; }
		}

		public string ObjectType {
			get { return objectType; }
		}

		public string AdditionalObjectType {
			get {
				if (additionalObjectType == null) {
					throw new PropertyNotInCacheExceptionBuilder("adm-AdditionalObjectType").CreateException();
				}
				else {
					return additionalObjectType;
				}
			}
		}

		/// <summary>
		/// The stored array itself is returned, so a change made through it is seen by every later
		/// reader, including the merger.
		/// </summary>
		public IAdmPropertyPatternItemInfo[] Items {
			get { return items; }
		}
	}
}
