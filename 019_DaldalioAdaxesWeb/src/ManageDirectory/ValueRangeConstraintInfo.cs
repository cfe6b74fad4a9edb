/*
 * Property-pattern constraint holding a list of values that are either the only ones allowed or
 * the ones denied, as AreValuesDenied tells. Both constructors wrap the values in a read-only
 * collection and use an empty list when none are given, so Values is never null. IsSimilar counts
 * two such constraints as similar only when the mode, the count and the value at each position all
 * match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    public class ValueRangeConstraintInfo : PropertyPatternConstraintInfo
    {
        private ReadOnlyCollection<object> values;
        private bool areValuesDenied;

        public ValueRangeConstraintInfo(IAdmValueRangeConstraintInfo constraintInfo)
            : base(constraintInfo)
        {
            if (constraintInfo == null)
            {
                throw new ArgumentNullException("constraintInfo");
            }

            object[] array;
            if (constraintInfo.Values != null)
            {
                // Values arrives untyped and is cast to an object array. A null becomes an empty
                // collection.
                array = (object[])constraintInfo.Values;
            }
            else
            {
                array = new object[] { };
            }

            this.values = new ReadOnlyCollection<object>(array);
            this.areValuesDenied = constraintInfo.AreValuesDenied;
        }

        public ValueRangeConstraintInfo(
            string description,
            string descriptionXml,
            ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType,
            ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory,
            IList<object> values,
            bool areValuesDenied)
            : base(description, descriptionXml, constraintType, constraintCategory)
        {
            if (values != null)
            {
                // ReadOnlyCollection wraps the given list rather than copying it, so later changes
                // the caller makes to that list show through Values.
                this.values = new ReadOnlyCollection<object>(values);
            }
            else
            {
                this.values = new ReadOnlyCollection<object>(new object[] { });
            }

            this.areValuesDenied = areValuesDenied;
        }

        public ReadOnlyCollection<object> Values
        {
            get { return values; }
        }

        public bool AreValuesDenied
        {
            get { return areValuesDenied; }
        }

        public override bool IsSimilar(PropertyPatternConstraintInfo newConstraint)
        {
            if (newConstraint == null)
            {
                throw new ArgumentNullException("newConstraint");
            }

            ValueRangeConstraintInfo valueRangeConstraint = newConstraint as ValueRangeConstraintInfo;
            if (valueRangeConstraint == null)
            {
                return false;
            }

            if (this.AreValuesDenied != valueRangeConstraint.AreValuesDenied)
            {
                return false;
            }

            if (this.Values.Count != valueRangeConstraint.Values.Count)
            {
                return false;
            }

            // Order matters: {a, b} and {b, a} are not similar. Values are compared with
            // StringComparer.Ordinal, so strings must match exactly, case included.
            for (int i = 0; i < this.Values.Count; i++)
            {
                if (!StringComparer.Ordinal.Equals(this.Values[i], valueRangeConstraint.Values[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
