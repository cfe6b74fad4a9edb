/*
 * An immutable width and height pair with value equality. Equals, == and != all compare both
 * fields, and GetHashCode mixes the same two fields, so equal sizes hash alike.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    /// <summary>
    /// Represents the size of widget picture.
    /// </summary>
    [Serializable]
    public struct Size
    {
        private readonly int width;
        private readonly int height;

        [JsonConstructor]
        public Size(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// A null, or a boxed object of any other type, is never equal; a boxed Size is unboxed and
        /// compared field by field.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return obj is Size && Equals((Size)obj);
        }

        public override int GetHashCode()
        {
            // Multiplication binds before XOR. For (2, 3) the hash is 794 ^ 3 = 793, and overflow
            // wraps in the default unchecked context.
            return width * 397 ^ height;
        }

        public static bool operator ==(Size left, Size right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Size left, Size right)
        {
            return !left.Equals(right);
        }

        public int Width
        {
            get
            {
                return width;
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
        }

        public bool Equals(Size other)
        {
            return width == other.width && height == other.height;
        }
    }
}
