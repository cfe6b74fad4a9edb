/*
 * Wraps a single value that may be null; two wrappers are equal when EqualityComparer<T>.Default
 * finds their values equal.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.Common.Dto
{
    public sealed class NullableValueDto<T>
    {
        public T Value { get; init; }

        public NullableValueDto(T value)
        {
            this.Value = value;
        }

        #region Equality
        private bool Equals(NullableValueDto<T> other)
        {
            return EqualityComparer<T>.Default.Equals(Value, other.Value);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || (obj is NullableValueDto<T> other && Equals(other));
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null value hashes to 0, which agrees with equality, where two null values are
                // equal.
                return Value == null ? 0 : EqualityComparer<T>.Default.GetHashCode(Value);
            }
        }
        #endregion
    }
}
