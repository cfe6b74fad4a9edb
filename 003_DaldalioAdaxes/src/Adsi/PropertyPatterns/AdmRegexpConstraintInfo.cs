/*
 * Constraint that stores a regular expression and a custom error message alongside the base
 * description, type and category. It only holds these values and does not evaluate the expression.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Adsi.PropertyPatterns {

	[Serializable]
	internal class AdmRegexpConstraintInfo : AdmPropertyPatternConstraintInfo, IAdmRegexpConstraintInfo {

		private string customErrorMessage;
		private string regularExpression;

		/// <summary>
		/// The expression comes first among the arguments. The last four arguments go unchanged to
		/// the base constructor.
		/// </summary>
		public AdmRegexpConstraintInfo(string regularExpression, string customErrorMessage, string description, string descriptionXml, ADM_PROPERTYCONSTRAINTTYPE_ENUM type, ADM_PROPERTYCONSTRAINTCATEGORY_ENUM category)
		: base(description, descriptionXml, type, category) {
			this.customErrorMessage = customErrorMessage;
			this.regularExpression = regularExpression;
		}

		public string CustomErrorMessage {
			get { return customErrorMessage; }
		}

		public string RegularExpression {
			get { return regularExpression; }
		}

	}
}
