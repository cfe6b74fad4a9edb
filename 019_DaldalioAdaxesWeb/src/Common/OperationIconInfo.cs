namespace Daldalio.Adaxes.Web.Common
{
    /// <summary>
    /// Display info for an operation
    /// </summary>
    public struct OperationIconInfo
    {
        private OperationIconType iconType;
        private int iconIndex;

        /// <summary>
        /// Inializes a new instance of the <see cref="OperationIconInfo"/> class.
        /// </summary>
        /// <param name="iconType">Type of the icon.</param>
        /// <param name="iconIndex">Index of the icon.</param>
        public OperationIconInfo(OperationIconType iconType, int iconIndex)
        {
            this.iconType = iconType;
            this.iconIndex = iconIndex;
        }

        /// <summary>
        /// Determines whether equal to all <see cref="OperationIconInfo.IconType"/>
        /// and <see cref="OperationIconInfo.IconIndex"/>.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns>true if this object is equal to the specified object;
        /// false otherwise.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            // An exact type check rather than "is", because a boxed struct of another type is
            // never equal.
            if (obj.GetType() != typeof(OperationIconInfo))
            {
                return false;
            }
            return Equals((OperationIconInfo)obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current <see cref="OperationIconInfo"/>.</returns>
        public override int GetHashCode()
        {
            // Multiplying by 397 before XOR spreads the type across the bits, so type A with index
            // 1 and type B with index 0 rarely collide. Values equal under Equals always get the
            // same hash.
            return iconType.GetHashCode() * 397 ^ iconIndex;
        }

        /// <summary>
        /// Gets image directory.
        /// </summary>
        public OperationIconType IconType
        {
            get { return iconType; }
        }

        /// <summary>
        /// Gets icon index.
        /// </summary>
        public int IconIndex
        {
            get { return iconIndex; }
        }

        /// <summary>
        /// Determines whether equal to all <see cref="OperationIconInfo.IconType"/>
        /// and <see cref="OperationIconInfo.IconIndex"/>.
        /// </summary>
        /// <param name="other">Other object.</param>
        /// <returns>true if this object is equal to the specified object;
        /// false otherwise.</returns>
        public bool Equals(OperationIconInfo other)
        {
            // Equality is field by field over both fields; keep this in step with GetHashCode when
            // a field is added.
            return other.iconType == iconType && other.iconIndex == iconIndex;
        }

        /// <summary>
        /// Checks for equality.
        /// </summary>
        /// <param name="left">Left value.</param>
        /// <param name="right">Right value.</param>
        /// <returns>true if equal; false otherwise.</returns>
        public static bool operator ==(OperationIconInfo left, OperationIconInfo right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Checks for inequality.
        /// </summary>
        /// <param name="left">Left value.</param>
        /// <param name="right">Right value.</param>
        /// <returns>true if different; false otherwise.</returns>
        public static bool operator !=(OperationIconInfo left, OperationIconInfo right)
        {
            return !left.Equals(right);
        }
    }
}
