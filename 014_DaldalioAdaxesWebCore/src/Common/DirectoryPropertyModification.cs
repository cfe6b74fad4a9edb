using Daldalio.Adaxes.Models;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.Common
{
    /// <summary>
    /// One property change: its name, value type, values, an optional cached-values mask and an
    /// operation.
    /// </summary>
    public class DirectoryPropertyModification
    {
        private string propertyName;
        private DirectoryValueType propertyType;
        private object[] values;
        private int? mask;
        private DirectoryPropertyModificationOperationType operation;

        /// <summary>
        ///     Constructs a directory property modification object using specified
        ///     property name, type, total values union and mask of the cached
        ///     values.
        /// </summary>
        /// <param name="propertyName">Name of the property to create modification object for.</param>
        /// <param name="propertyType">Type of the property to create modification object for.</param>
        /// <param name="values">Total values union</param>
        /// <param name="mask">Cached values mask.</param>
        public DirectoryPropertyModification(string propertyName, DirectoryValueType propertyType, ICollection<object> values, int mask) :
            this (propertyName, propertyType, values)
        {
            // Mask is null unless this constructor, or the one that chains to it, is used.
            this.mask = mask;
        }

        public DirectoryPropertyModification(
            string propertyName, 
            DirectoryValueType propertyType, 
            ICollection<object> values, 
            DirectoryPropertyModificationOperationType operation) : 
            this(propertyName, propertyType, values)
        {
            // Mask stays null on this path.
            this.operation = operation;
        }

        public DirectoryPropertyModification(
            string propertyName, 
            DirectoryValueType propertyType, 
            ICollection<object> values, 
            int mask, 
            DirectoryPropertyModificationOperationType operation) : 
            this(propertyName, propertyType, values, mask)
        {
            // The mask is set by the chained constructor before the operation is assigned.
            this.operation = operation;
        }

        /// <summary>
        ///     Constructs a directory property modification object using specified
        ///     property name, type and total values union.
        /// </summary>
        /// <param name="propertyName">Name of the property to create modification object for.</param>
        /// <param name="propertyType">Type of the property to create modification object for.</param>
        /// <param name="values">Total values union.</param>
        public DirectoryPropertyModification(string propertyName, DirectoryValueType propertyType, ICollection<object> values)
        {
            // Only the name is required. A null values collection is allowed.
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            this.propertyName = propertyName;

            this.propertyType = propertyType;

            // The values are copied into a new array, so later changes to the caller's collection
            // do not reach this object. With null values, Values stays null rather than empty.
            // Operation keeps its enum default, since this path never assigns it.
            if (values != null)
            {
                this.values = new object[values.Count];
                values.CopyTo(this.values, 0);
            }
        }

        /// <summary>
        ///     Constructs a directory property modification object using specified
        ///     property name and value.
        /// </summary>
        /// <param name="propertyName">Name of the property to create modification object for.</param>
        /// <param name="value">Value of a string type to initialize modification object explicitly.</param>
        public DirectoryPropertyModification(string propertyName, string value)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            this.propertyName = propertyName;

            this.propertyType = DirectoryValueType.String;

            // A null or empty string means no values, so Values stays null instead of holding one
            // empty string.
            if (!string.IsNullOrEmpty(value))
            {
                this.values = new object[] { value };
            }
        }

        /// <summary>
        ///     Constructs a directory property modification object using specified
        ///     property name and value.
        /// </summary>
        /// <param name="propertyName">Name of the property to create modification object for.</param>
        /// <param name="value">Value of a boolean type to initialize modification object explicitly.</param>
        public DirectoryPropertyModification(string propertyName, bool value)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            this.propertyName = propertyName;

            this.propertyType = DirectoryValueType.Boolean;
            // A boolean always gives exactly one value, including false.
            this.values = new object[] { value };
        }

        /// <summary>
        ///     Constructs a directory property modification object using specified
        ///     property name and value.
        /// </summary>
        /// <param name="propertyName">Name of the property to create modification object for.</param>
        /// <param name="value">Value of a binary array type to initialize modification object explicitly.</param>
        public DirectoryPropertyModification(string propertyName, byte[] value)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            this.propertyName = propertyName;

            this.propertyType = DirectoryValueType.Binary;

            // The array is stored by reference, so changes the caller makes to it afterwards are
            // visible here. Null leaves Values null.
            if (value != null)
            {
                this.values = new object[] { value };
            }
        }

        #region Public Properties

        /// <summary>
        ///     Name of the property which modification object represent.
        /// </summary>
        public string PropertyName
        {
            get { return this.propertyName;  }
        }

        /// <summary>
        ///     Type of the property which modification object represent.
        /// </summary>
        public DirectoryValueType PropertyType
        {
            get { return this.propertyType; }
            // The type can be changed after construction without changing Values, so the two can
            // disagree.
            set { this.propertyType = value; }
        }

        /// <summary>
        ///     Current array of the values which modification object represent.
        ///     This collection represent total property value union.
        /// </summary>
        public object[] Values
        {
            get { return this.values; }
            // The setter stores the given array as is. Unlike the constructor, it does not copy
            // it.
            set { this.values = value; }
        }

        /// <summary>
        ///     Mask of the cached values for the object property.
        /// </summary>
        public int? Mask
        {
            // Read-only. It is fixed by the constructor that takes a mask.
            get { return this.mask; }
        }

        public DirectoryPropertyModificationOperationType Operation
        {
            get { return operation; }
        }

        #endregion
    }
}
