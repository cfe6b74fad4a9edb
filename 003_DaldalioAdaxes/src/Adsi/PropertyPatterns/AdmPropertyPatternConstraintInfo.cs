/*
 * Holds the shared read-only data of one property constraint: a plain description, an XML
 * description, a type and a category, each set once by a subclass constructor.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Adsi.PropertyPatterns {

	[Serializable]
	internal abstract class AdmPropertyPatternConstraintInfo : IAdmPropertyPatternConstraintInfo {

		private string description;
		private string descriptionXml;
		private ADM_PROPERTYCONSTRAINTTYPE_ENUM type;
		private ADM_PROPERTYCONSTRAINTCATEGORY_ENUM category;

		protected AdmPropertyPatternConstraintInfo(string description, string descriptionXml, ADM_PROPERTYCONSTRAINTTYPE_ENUM type, ADM_PROPERTYCONSTRAINTCATEGORY_ENUM category) {
			this.description = description;
			this.descriptionXml = descriptionXml;
			this.type = type;
			this.category = category;
		}

		public string Description {
			get { return description; }
		}

		public string DescriptionXml {
			get { return descriptionXml; }
		}

		/// <summary>
		/// The merger keys constraints by this value. When two patterns supply constraints of the
		/// same type, only the one seen first is kept.
		/// </summary>
		public ADM_PROPERTYCONSTRAINTTYPE_ENUM Type {
			get { return type; }
		}

		public ADM_PROPERTYCONSTRAINTCATEGORY_ENUM Category {
			get { return category; }
		}
	}
}
