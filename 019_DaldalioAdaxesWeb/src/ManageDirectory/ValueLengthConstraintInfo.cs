/*
 * Length constraint of a property pattern: a minimum and a maximum value length, taken either from
 * a service-side constraint object or from explicit values. IsSimilar compares it with another
 * constraint and treats a zero limit on this instance as matching any limit on the other.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    public class ValueLengthConstraintInfo : PropertyPatternConstraintInfo
    {
        private int maxLength;
        private int minLength;

        public ValueLengthConstraintInfo(IAdmValueLengthConstraintInfo constraintInfo)
            : base(constraintInfo)
        {
            if (constraintInfo == null)
            {
                throw new ArgumentNullException("constraintInfo");
            }

            this.minLength = constraintInfo.MinLength;
            this.maxLength = constraintInfo.MaxLength;
        }

        public ValueLengthConstraintInfo(
            string description,
            string descriptionXml,
            ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType,
            ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory,
            int minLength,
            int maxLength)
            : base(description, descriptionXml, constraintType, constraintCategory)
        {
            this.minLength = minLength;
            this.maxLength = maxLength;
        }

        public int MaxLength
        {
            get { return maxLength; }
        }

        public int MinLength
        {
            get { return minLength; }
        }

        /// <inheritdoc />
        public override bool IsSimilar(PropertyPatternConstraintInfo newConstraint)
        {
            if (newConstraint == null)
            {
                throw new ArgumentNullException("newConstraint");
            }

            // A constraint of any other kind is never similar.
            ValueLengthConstraintInfo newValueLengthConstraint = newConstraint as ValueLengthConstraintInfo;
            if (newValueLengthConstraint == null)
            {
                return false;
            }

            // Example: this Min 0, Max 10 against other Min 3, Max 10 gives true, because Min 0
            // matches anything. This Min 3, Max 10 against Min 3, Max 20 gives false. The test is
            // one-sided: a zero on the other side matches only a zero here.
            if (this.MaxLength == 0 || this.MaxLength == newValueLengthConstraint.MaxLength)
            {
                if (this.MinLength == 0 || this.MinLength == newValueLengthConstraint.MinLength)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
