/*
 * Length constraint for a property-pattern value. It stores the maximum and minimum lengths along
 * with the base description, type and category, and exposes them read-only.
 */
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using System;

namespace Daldalio.Adaxes.Adsi.PropertyPatterns
{
	[Serializable]
	internal class AdmValueLengthConstraintInfo : AdmPropertyPatternConstraintInfo, IAdmValueLengthConstraintInfo,
		IAdmPropertyPatternConstraintInfo
	{
		private int maxLength, minLength;

		/// <summary>
		/// The maximum comes before the minimum in the parameter list. Both are stored exactly as
		/// passed.
		/// </summary>
		public AdmValueLengthConstraintInfo(
			int maxLength, 
			int minLength, 
			string description, 
			string descriptionXml,
			ADM_PROPERTYCONSTRAINTTYPE_ENUM type,
			ADM_PROPERTYCONSTRAINTCATEGORY_ENUM category)
			: base(description, descriptionXml, type, category)
		{
			this.maxLength = maxLength;
			this.minLength = minLength;
		}

		public int MaxLength
		{
			get
			{
				return maxLength;
			}
		}

		public int MinLength
		{
			get
			{
				return minLength;
			}
		}
	}
}
