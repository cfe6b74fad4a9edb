/*
 * Describes a thumbnail photo request: which property to read and the largest width and height.
 * Each constructor passes through the three-argument one, which keeps a default for any argument
 * left at zero, null or empty. Equality and hashing cover all three values, with the property name
 * compared without regard to case, so the type can serve as a dictionary key.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public sealed class FetchThumbnailPhotoInfo
    {
        public FetchThumbnailPhotoInfo() : this(DefaultMaxWidth, DefaultMaxHeight, null)
        {
        }

        public FetchThumbnailPhotoInfo(string propertyName) : this(DefaultMaxWidth, DefaultMaxHeight, propertyName)
        {
        }

        /// <summary>
        /// Zero keeps the default of 64 for width or height, while any other value is stored as
        /// given. For example, (0, 128, null) gives 64×128 for "thumbnailPhoto". Because of this,
        /// PropertyName is never null or empty.
        /// </summary>
        public FetchThumbnailPhotoInfo(int maxWidth, int maxHeight, string propertyName)
        {
            if (maxWidth != 0)
            {
                this.maxWidth = maxWidth;
            }

            if (maxHeight != 0)
            {
                this.maxHeight = maxHeight;
            }

            if (!string.IsNullOrEmpty(propertyName))
            {
                this.propertyName = propertyName;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj == this)
            {
                return true;
            }

            var other = obj as FetchThumbnailPhotoInfo;
            if (other == null)
            {
                return false;
            }

            if (maxWidth != other.maxWidth)
            {
                return false;
            }

            if (maxHeight != other.maxHeight)
            {
                return false;
            }

            // The property name is compared without regard to case, so "ThumbnailPhoto" and
            // "thumbnailPhoto" count as equal requests.
            if (!StringComparer.OrdinalIgnoreCase.Equals(propertyName, other.propertyName))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Hashes the name with the same case-insensitive comparer Equals uses, then mixes in
            // width and height with the multiplier 397. Instances that are equal therefore get the
            // same hash.
            return ((StringComparer.OrdinalIgnoreCase.GetHashCode(propertyName) * 397) ^ maxWidth) * 397 ^ maxHeight;
        }

        public string PropertyName
        {
            get
            {
                return propertyName;
            }
        }

        public int MaxWidth
        {
            get
            {
                return maxWidth;
            }
        }

        public int MaxHeight
        {
            get
            {
                return maxHeight;
            }
        }

        public const int DefaultMaxWidth = 64;
        public const int DefaultMaxHeight = 64;
        public const string DefaultPropertyName = "thumbnailPhoto";

        private readonly int maxWidth = DefaultMaxWidth;
        private readonly int maxHeight = DefaultMaxHeight;
        private readonly string propertyName = DefaultPropertyName;
    }
}
