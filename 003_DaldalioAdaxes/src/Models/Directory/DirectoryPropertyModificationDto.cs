/*
 * Describes one requested change to a directory property: the name, the kind of operation, the
 * declared value type, the values and an optional integer mask. The typed convenience constructors
 * each fix PropertyType to match the CLR type of the single value they take. The array constructor
 * instead takes the type and values from the caller and sets the operation.
 */
using Daldalio.Adaxes.Adsi;
using System;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Models.Directory
{
    [Serializable]
    public class DirectoryPropertyModificationDto
    {
        [Required]
        public string PropertyName { get; set; }
        public DirectoryPropertyOperationType Operation { get; set; }
        public DirectoryValueType PropertyType { get; set; }
        public object[] Values { get; set; }
        public Int32? Mask { get; set; }

        public DirectoryPropertyModificationDto() { }

        public DirectoryPropertyModificationDto(string propertyName, DirectoryValueType propertyType, object[] values)
        {
            this.PropertyName = propertyName;
            this.PropertyType = propertyType;
            // Only this constructor sets Operation; the typed constructors leave it at the enum's
            // default value.
            Operation = DirectoryPropertyOperationType.Replace;
            this.Values = values;
        }

        /// <summary>
        /// Chains to the Int32 constructor first, so PropertyName, the Integer type and the single
        /// value are in place before Mask is set.
        /// </summary>
        public DirectoryPropertyModificationDto(string propertyName, Int32 value, Int32 mask) : this(propertyName, value) 
        {
            this.Mask = mask;
        }
        
        public DirectoryPropertyModificationDto(string propertyName, Int32 value)
        {
            this.PropertyName = propertyName;
            this.PropertyType = DirectoryValueType.Integer;
            this.Values = new object[] { value };
        }

        public DirectoryPropertyModificationDto(string propertyName, string value)
        {
            this.PropertyName = propertyName;
            this.PropertyType = DirectoryValueType.String;
            // A null or empty string leaves Values null instead of a one-element array.
            if (!string.IsNullOrEmpty(value))
            {
                this.Values = new object[] { value };
            }
        }

        public DirectoryPropertyModificationDto(string propertyName, bool value)
        {
            this.PropertyName = propertyName;
            this.PropertyType = DirectoryValueType.Boolean;
            this.Values = new object[] { value };
        }

        public DirectoryPropertyModificationDto(string propertyName, byte[] value)
        {
            this.PropertyName = propertyName;
            this.PropertyType = DirectoryValueType.Binary;
            // A null array leaves Values null.
            if (value != null)
                this.Values = new object[] { value };
        }

        public DirectoryPropertyModificationDto(string propertyName, TimestampDto value)
        {
            this.PropertyName = propertyName;
            this.PropertyType = DirectoryValueType.Timestamp;
            // The timestamp is wrapped even when null, which gives a one-element array holding
            // null.
            this.Values = new object[] { value };
        }
    }
}
