/*
 * Value-set constraint for a property-pattern value. It stores an untyped values object and a flag
 * named AreValuesDenied along with the base description, type and category, and exposes them
 * read-only.
 */
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using System;

namespace Daldalio.Adaxes.Adsi.PropertyPatterns
{
	[Serializable]
	internal class AdmValueRangeConstraintInfo : AdmPropertyPatternConstraintInfo, IAdmValueRangeConstraintInfo,
		IAdmPropertyPatternConstraintInfo
	{
		/// <summary>
		/// Typed as object, so any value or collection is kept as passed, without a copy or
		/// conversion.
		/// </summary>
		private object values;
		private bool areValuesDenied;

		public AdmValueRangeConstraintInfo(object values, bool areValuesDenied, string description, string descriptionXml,
			ADM_PROPERTYCONSTRAINTTYPE_ENUM type, ADM_PROPERTYCONSTRAINTCATEGORY_ENUM category)
			: base(description, descriptionXml, type, category)
		{
			this.values = values;
			this.areValuesDenied = areValuesDenied;
		}

		public object Values
		{
			get
			{
				return values;
			}
		}

		public bool AreValuesDenied
		{
			get
			{
				return areValuesDenied;
			}
		}
	}
}
