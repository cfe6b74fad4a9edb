/*
 * Carries the minimum and maximum value length of a property constraint, copied from the interop
 * object, and tests another length constraint for similarity. A zero bound on this side matches
 * any bound.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns
{
	public class ValueLengthConstraintInfo : PropertyPatternConstraintInfo
	{
		private int maxLength;
		private int minLength;

		public ValueLengthConstraintInfo( IAdmValueLengthConstraintInfo constraintInfo )
			: base( constraintInfo )
		{
			if ( constraintInfo == null )
			{
				throw new ArgumentNullException( "constraintInfo" );
			}

			this.minLength = constraintInfo.MinLength;
			this.maxLength = constraintInfo.MaxLength;
		}

		public int MaxLength
		{
			get
			{
				return this.maxLength;
			}
		}

		public int MinLength
		{
			get
			{
				return this.minLength;
			}
		}

		public override bool IsSimilar( PropertyPatternConstraintInfo newConstraint )
		{
			if ( newConstraint == null )
			{
				throw new ArgumentNullException( "newConstraint" );
			}

			ValueLengthConstraintInfo other = newConstraint as ValueLengthConstraintInfo;
			if ( other == null )
			{
				return false; // can't compare.
			}

			// Zero on this instance acts as "any". This Max 0, Min 3 against other Max 64, Min 3
			// is similar, while this Max 64 against other Max 32 is not.
			if ( this.MaxLength == 0
				|| this.MaxLength == other.MaxLength )
			{
				if ( this.MinLength == 0
					|| this.MinLength == other.MinLength )
				{
					return true;
				}
			}

			return false;
		}
	}
}
