using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    /// <summary>
    /// Directory property modification.
    /// </summary>
    public class DirectoryPropertyModification
    {
        private string propertyName;
        private DirectoryPropertyType propertyType;
        /// <summary>
        /// Values are copied into a private array, so later changes to the caller's collection do
        /// not reach this object. A null collection leaves Values null.
        /// </summary>
        private object[] values;
        /// <summary>
        /// Null when the three-argument constructor was used. The other constructor always sets it,
        /// even to zero.
        /// </summary>
        private int? mask;

        /// <summary>
        /// DirectoryPropertyModification constructor.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <param name="propertyType">Property type.</param>
        /// <param name="values">Values to modify.</param>
        /// <param name="mask">Permission mask.</param>
        public DirectoryPropertyModification(string propertyName, DirectoryPropertyType propertyType,
            ICollection<object> values, int mask)
            : this(propertyName, propertyType, values)
        {
            this.mask = mask;
        }

        /// <summary>
        /// DirectoryPropertyModification constructor.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <param name="propertyType">Property type.</param>
        /// <param name="values">Values to modify.</param>
        public DirectoryPropertyModification(string propertyName, DirectoryPropertyType propertyType,
            ICollection<object> values)
        {
            if (propertyName == null)
                throw new ArgumentNullException("propertyName");
            this.propertyName = propertyName;
            this.propertyType = propertyType;
            // Null values are allowed and stay null; they are not turned into an empty array.
            if (values != null)
            {
                this.values = new object[values.Count];
                values.CopyTo(this.values, 0);
            }
        }

        /// <summary>
        /// Gets property name.
        /// </summary>
        public string PropertyName
        {
            get
            {
                return propertyName;
            }
        }

        /// <summary>
        /// Gets property type.
        /// </summary>
        public DirectoryPropertyType PropertyType
        {
            get
            {
                return propertyType;
            }
        }

        /// <summary>
        /// Gets values to modify.
        /// </summary>
        public object[] Values
        {
            get
            {
                return values;
            }
        }

        /// <summary>
        /// Gets the permission mask.
        /// </summary>
        public int? Mask
        {
            get
            {
                return mask;
            }
        }
    }
}
