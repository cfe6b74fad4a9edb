/*
 * Wraps a regular-expression constraint of a property pattern, taking the pattern and its custom
 * error message either from the interop constraint object or directly from the caller. It decides
 * whether another constraint counts as similar by comparing only the pattern text.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns
{
	internal class RegexpConstraintInfo : PropertyPatternConstraintInfo
	{
		private string customErrorMessage;
		private string regularExpression;

		public RegexpConstraintInfo( IAdmRegexpConstraintInfo constraintInfo )
			: base( constraintInfo )
		{
			if ( constraintInfo == null )
			{
				throw new ArgumentNullException( "constraintInfo" );
			}

			this.customErrorMessage = constraintInfo.CustomErrorMessage;
			this.regularExpression = constraintInfo.RegularExpression;
		}

		public RegexpConstraintInfo(
			string description,
			string descriptionXml,
			ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType,
			ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory,
			string customErrorMessage,
			string regularExpression )
			: base( description, descriptionXml, constraintType, constraintCategory )
		{
			this.customErrorMessage = customErrorMessage;
			this.regularExpression = regularExpression;
		}

		public string CustomErrorMessage
		{
			get
			{
				return this.customErrorMessage;
			}
		}

		public string RegularExpression
		{
			get
			{
				return this.regularExpression;
			}
		}

		/// <summary>
		/// Two regex constraints are similar when their pattern strings match exactly under
		/// ordinal, case-sensitive comparison, so "^a" and "^A" differ. The custom error message
		/// and the base-class data play no part. Any other constraint type yields false rather than
		/// an exception.
		/// </summary>
		public override bool IsSimilar( PropertyPatternConstraintInfo newConstraint )
		{
			if ( newConstraint == null )
			{
				throw new ArgumentNullException( "newConstraint" );
			}

			RegexpConstraintInfo other = newConstraint as RegexpConstraintInfo;
			if ( other == null )
			{
				return false; // can't compare.
			}

			return StringComparer.Ordinal.Equals( this.RegularExpression, other.RegularExpression );
		}
	}
}
