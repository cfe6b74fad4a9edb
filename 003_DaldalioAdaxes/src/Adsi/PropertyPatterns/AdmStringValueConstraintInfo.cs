/*
 * Constraint holding six string rules on top of the base constraint data: starts with, does not
 * start with, ends with, does not end with, contains and does not contain. Values are stored as
 * given, including null, and no matching is done here.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Adsi.PropertyPatterns {

	[Serializable]
	internal class AdmStringValueConstraintInfo : AdmPropertyPatternConstraintInfo, IAdmStringValueConstraintInfo {

		private string startWith;
		private string notStartWith;
		private string endWith;
		private string notEndWith;
		private string contain;
		private string notContain;

		/// <summary>
		/// Arguments follow the order of the fields. The trailing four go unchanged to the base
		/// constructor.
		/// </summary>
		public AdmStringValueConstraintInfo(string startWith, string notStartWith, string endWith, string notEndWith, string contain, string notContain,
			string description, string descriptionXml, ADM_PROPERTYCONSTRAINTTYPE_ENUM type, ADM_PROPERTYCONSTRAINTCATEGORY_ENUM category)
		: base(description, descriptionXml, type, category) {

			this.startWith = startWith;
			this.notStartWith = notStartWith;
			this.endWith = endWith;
			this.notEndWith = notEndWith;
			this.contain = contain;
			this.notContain = notContain;
		}

		public string StartWith {
			get { return startWith; }
		}

		public string NotStartWith {
			get { return notStartWith; }
		}

		public string EndWith {
			get { return endWith; }
		}

		public string NotEndWith {
			get { return notEndWith; }
		}

		public string Contain {
			get { return contain; }
		}

		public string NotContain {
			get { return notContain; }
		}

	}
}
