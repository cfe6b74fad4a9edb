using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// An object wrapper for ADM_STRINGVALUECONSTRAINT and ADM_STRINGVALUECONSTRAINTEX structures.
	/// </summary>
	[CLSCompliant(false)]
	public class StringValueConstraintInfo : PropertyPatternConstraintInfo
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="constraintInfo">An information for the constraint.</param>
		/// <exception cref="ArgumentNullException"><paramref name="constraintInfo"/>is <see langword="null"/>.</exception>
		public StringValueConstraintInfo(Interop.Adsi.PropertyPatterns.IAdmStringValueConstraintInfo constraintInfo)
			: base(constraintInfo)
		{
			// The base constructor runs first and receives the same argument, so this check only
			// covers the fields read below; a null may already have been handled or rejected by
			// the base.
			if (constraintInfo == null)
			{
				throw new ArgumentNullException("constraintInfo");
			}
			// All six pattern strings are copied once at construction; later changes to the source
			// object are not reflected here.
			this.startWith = constraintInfo.StartWith;
			this.notStartWith = constraintInfo.NotStartWith;
			this.contain = constraintInfo.Contain;
			this.notContain = constraintInfo.NotContain;
            this.endWith = constraintInfo.EndWith;
            this.notEndWith = constraintInfo.NotEndWith;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StringValueConstraintInfo"/> class.
		/// </summary>
		/// <param name="description">Short text property constraint description.</param>
		/// <param name="descriptionXml">Rich text property constraint description.</param>
		/// <param name="constraintType">A <see cref="ADM_PROPERTYCONSTRAINTTYPE_ENUM"/> value
		/// that specifies the constraint type.</param>
		/// <param name="constraintCategory">A <see cref="ADM_PROPERTYCONSTRAINTCATEGORY_ENUM"/>
		/// value that specifies the constraint category.</param>
		/// <param name="startWith">A text string with which values of the property must start.
		/// This value overrides the <see cref="PropertyPatternConstraintInfo.Description"/>
		/// value when the property value is validated.</param>
		/// <param name="notStartWith">A text string with which values of the property must not
		/// start. This value overrides the <see cref="PropertyPatternConstraintInfo.Description"/>
		/// value when the property value is validated.</param>
		/// <param name="contain">A text string that values of the property must contain.
		/// This value overrides the <see cref="PropertyPatternConstraintInfo.Description"/>
		/// value when the property value is validated.</param>
		/// <param name="notContain">A text string that values of the property must not
		/// contain. This value overrides the <see cref="PropertyPatternConstraintInfo.Description"/>
		/// value when the property value is validated.</param>
		/// <param name="endWith">A text string with which values of the property must end.
		/// This value overrides the <see cref="PropertyPatternConstraintInfo.Description"/>
		/// value when the property value is validated.</param>
		/// <param name="notEndWith">A text string with which values of the property must not
		/// end. This value overrides the <see cref="PropertyPatternConstraintInfo.Description"/>
		/// value when the property value is validated.</param>
		public StringValueConstraintInfo(string description, string descriptionXml,
			Interop.Adsi.PropertyPatterns.ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType,
			Interop.Adsi.PropertyPatterns.ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory,
			string startWith, string notStartWith, string endWith, string notEndWith,
			string contain, string notContain)
			: base(description, descriptionXml, constraintType, constraintCategory)
		{
			// Every pattern may be null or empty, and IsSimilar treats a null or empty pattern on
			// this side as "no requirement".
			this.startWith = startWith;
			this.notStartWith = notStartWith;
            this.endWith = endWith;
            this.notEndWith = notEndWith;
			this.contain = contain;
			this.notContain = notContain;
		}

		/// <summary>
		/// These fields are assigned only in the constructors, so an instance never changes after
		/// it is built.
		/// </summary>
		private string startWith;
		private string notStartWith;
        private string endWith;
        private string notEndWith;
		private string contain;
		private string notContain;

		/// <summary>
		/// A text string with which values of the property must start.
		/// </summary>
		public string StartWith
		{
			get { return this.startWith; }
		}

		/// <summary>
		/// A text string with which values of the property must not start.
		/// </summary>
		public string NotStartWith
		{
			get { return this.notStartWith; }
		}

		/// <summary>
		/// A text string with which values of the property must end.
		/// </summary>
		public string EndWith
        {
            get { return this.endWith; }
        }

		/// <summary>
		/// A text string with which values of the property must not end.
		/// </summary>
		public string NotEndWith
        {
            get { return this.notEndWith; }
        }

		/// <summary>
		/// A text string that values of the property must contain.
		/// </summary>
		public string Contain
		{
			get { return this.contain; }
		}

		/// <summary>
		/// A text string that values of the property must not contain.
		/// </summary>
		public string NotContain
		{
			get { return this.notContain; }
		}

		/// <summary>
		/// Checks if the <see cref="PropertyPatternConstraintInfo"/> object
		/// that is passed as a parameter is similar to the current one.
		/// </summary>
		/// <param name="newConstraint">A new <see cref="PropertyPatternConstraintInfo"/>.</param>
		/// <returns><see langword="true"/> if given and current constraints are similar;
		/// otherwise, <see langword="false"/>.</returns>
		/// <remarks>
		/// <para>Used when we check two constraints for the same property.</para>
		/// </remarks>
		public override bool IsSimilar(PropertyPatternConstraintInfo newConstraint)
		{
			// A null argument is a caller error, not "not similar", so it throws instead of
			// returning false.
			if (newConstraint == null)
			{
				throw new ArgumentNullException("newConstraint");
			}

			// A constraint of any other subclass is never similar, even when its description
			// matches.
			StringValueConstraintInfo info = newConstraint as StringValueConstraintInfo;
			if (info == null)
			{
				return false;
			}

			// The comparison is one-sided: only patterns set on this instance must match, so extra
			// patterns on the other constraint are ignored and a.IsSimilar(b) can differ from
			// b.IsSimilar(a). For example, this.StartWith "ab" with info.StartWith "AB" matches,
			// while this.StartWith null accepts any info.StartWith.
			if (!String.IsNullOrEmpty(this.StartWith))
			{
				// The match is ordinal and ignores case, so "ABC" and "abc" count as equal but
				// culture-specific equivalents do not.
				if (!StringComparer.OrdinalIgnoreCase.Equals(this.StartWith, info.StartWith))
				{
					return false;
				}
			}
			if (!String.IsNullOrEmpty(this.NotStartWith))
			{
				if (!StringComparer.OrdinalIgnoreCase.Equals(this.NotStartWith, info.NotStartWith))
				{
					return false;
				}
			}
			if (!String.IsNullOrEmpty(this.EndWith))
			{
				if (!StringComparer.OrdinalIgnoreCase.Equals(this.EndWith, info.EndWith))
				{
					return false;
				}
			}
			if (!String.IsNullOrEmpty(this.NotEndWith))
			{
				if (!StringComparer.OrdinalIgnoreCase.Equals(this.NotEndWith, info.NotEndWith))
				{
					return false;
				}
			}
			if (!String.IsNullOrEmpty(this.Contain))
			{
				if (!StringComparer.OrdinalIgnoreCase.Equals(this.Contain, info.Contain))
				{
					return false;
				}
			}
			if (!String.IsNullOrEmpty(this.NotContain))
			{
				if (!StringComparer.OrdinalIgnoreCase.Equals(this.NotContain, info.NotContain))
				{
					return false;
				}
			}
			// A constraint with all six patterns empty is similar to every
			// StringValueConstraintInfo.
			return true;
        }
    }
}
