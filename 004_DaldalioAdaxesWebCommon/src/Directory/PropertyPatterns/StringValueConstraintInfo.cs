/*
 * Holds the prefix, suffix and substring rules of a string-value property constraint, each with a
 * negated form, copied once from the interop constraint. It also tests whether another constraint
 * is similar, treating this instance's empty rules as wildcards.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns
{
	public class StringValueConstraintInfo : PropertyPatternConstraintInfo
	{
		/// <summary>
		/// Unset rules stay null or empty, and IsSimilar skips any rule in that state.
		/// </summary>
		private string startWith;
		private string notStartWith;
		private string endWith;
		private string notEndWith;
		private string contain;
		private string notContain;

		public StringValueConstraintInfo( IAdmStringValueConstraintInfo constraintInfo )
			: base( constraintInfo )
		{
			if ( constraintInfo == null )
			{
				throw new ArgumentNullException( "constraintInfo" );
			}

			this.startWith = constraintInfo.StartWith;
			this.notStartWith = constraintInfo.NotStartWith;
			this.contain = constraintInfo.Contain;
			this.notContain = constraintInfo.NotContain;
			this.endWith = constraintInfo.EndWith;
			this.notEndWith = constraintInfo.NotEndWith;
		}

		public string StartWith
		{
			get
			{
				return this.startWith;
			}
		}

		public string NotStartWith
		{
			get
			{
				return this.notStartWith;
			}
		}

		public string EndWith
		{
			get
			{
				return this.endWith;
			}
		}

		public string NotEndWith
		{
			get
			{
				return this.notEndWith;
			}
		}

		public string Contain
		{
			get
			{
				return this.contain;
			}
		}

		public string NotContain
		{
			get
			{
				return this.notContain;
			}
		}

		/// <summary>
		/// Each non-empty rule on this instance must equal the same rule on newConstraint, ignoring
		/// case; rules left empty here are not checked. For example, this StartWith "adm" matches
		/// another constraint's StartWith "ADM" whatever that constraint's Contain holds. The
		/// reverse call can return false when the other constraint has rules this one lacks, so the
		/// test is not symmetric.
		/// </summary>
		public override bool IsSimilar( PropertyPatternConstraintInfo newConstraint )
		{
			if ( newConstraint == null )
			{
				throw new ArgumentNullException( "newConstraint" );
			}

			StringValueConstraintInfo other = newConstraint as StringValueConstraintInfo;
			if ( other == null )
			{
				return false; // can't compare.
			}

			if ( !string.IsNullOrEmpty( this.StartWith )
				&& !StringComparer.OrdinalIgnoreCase.Equals( this.StartWith, other.StartWith ) )
			{
				return false;
			}

			if ( !string.IsNullOrEmpty( this.NotStartWith )
				&& !StringComparer.OrdinalIgnoreCase.Equals( this.NotStartWith, other.NotStartWith ) )
			{
				return false;
			}

			if ( !string.IsNullOrEmpty( this.EndWith )
				&& !StringComparer.OrdinalIgnoreCase.Equals( this.EndWith, other.EndWith ) )
			{
				return false;
			}

			if ( !string.IsNullOrEmpty( this.NotEndWith )
				&& !StringComparer.OrdinalIgnoreCase.Equals( this.NotEndWith, other.NotEndWith ) )
			{
				return false;
			}

			if ( !string.IsNullOrEmpty( this.Contain )
				&& !StringComparer.OrdinalIgnoreCase.Equals( this.Contain, other.Contain ) )
			{
				return false;
			}

			if ( !string.IsNullOrEmpty( this.NotContain )
				&& !StringComparer.OrdinalIgnoreCase.Equals( this.NotContain, other.NotContain ) )
			{
				return false;
			}

			// Reached only when every rule set on this instance matched.
			return true;
		}
	}
}
