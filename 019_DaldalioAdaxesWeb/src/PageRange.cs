using System;
using System.Globalization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web
{
    namespace Common.Controls.GridView
    {
        /// <summary>
        /// Represents a Range of data pages. 
        /// </summary>
        [Serializable]
        public sealed class PageRange
        {
            /// <summary>
            /// Shared by ToString and Parse. Example: pages 2 to 5 are written as "2:5".
            /// </summary>
            private const char separator = ':';
            private int firstPageIndex;
            private int lastPageIndex;

            /// <summary>
            /// Initializes a new instance of the <see cref="PageRange"/> class.
            /// </summary>
            /// <param name="firstPageIndex">Index of the first page.</param>
            /// <param name="lastPageIndex">Index of the last page.</param>
            /// <exception cref="ArgumentOutOfRangeException"><paramref name="firstPageIndex"/> is negative.</exception>
            /// <exception cref="ArgumentOutOfRangeException"><paramref name="lastPageIndex"/> is negative.</exception>
            /// <exception cref="ArgumentException"><paramref name="firstPageIndex"/> is greater than <paramref name="lastPageIndex"/>.</exception>
            public PageRange(int firstPageIndex, int lastPageIndex)
            {
                if (firstPageIndex < 0)
                {
                    throw new ArgumentOutOfRangeException("firstPageIndex");
                }

                if (lastPageIndex < 0)
                {
                    throw new ArgumentOutOfRangeException("lastPageIndex");
                }

                // A single page is allowed: first equal to last, such as "3:3".
                if (firstPageIndex > lastPageIndex)
                {
                    throw new ArgumentException(Strings.ErrorFirstIndexGreaterLast, "lastPageIndex");
                }

                this.firstPageIndex = firstPageIndex;
                this.lastPageIndex = lastPageIndex;
            }

            /// <summary>
            /// Indicates whether the current object is equal to another object of the same type.
            /// </summary>
            /// <param name="obj">An object to compare with this object.</param>
            /// <returns>
            /// true if the current object is equal to the other parameter; otherwise, false.
            /// </returns>
            public override bool Equals(object obj)
            {
                if (object.ReferenceEquals(null, obj))
                {
                    return false;
                }
                if (object.ReferenceEquals(this, obj))
                {
                    return true;
                }
                if (obj.GetType() != typeof(PageRange))
                {
                    return false;
                }
                return this.Equals((PageRange)obj);
            }

            /// <summary>
            /// Serves as a hash function for a particular type.
            /// </summary>
            /// <returns>
            /// A hash code for the current <see cref="T:System.Object"></see>.
            /// </returns>
            public override int GetHashCode()
            {
                unchecked
                {
                    // unchecked lets the multiplication by the odd factor 397 wrap rather than
                    // throw.
                    return (this.firstPageIndex * 397) ^ this.lastPageIndex;
                }
            }

            /// <summary>
            /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
            /// </summary>
            /// <returns>
            /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
            /// </returns>
            public override string ToString()
            {
                // Invariant culture keeps digits stable for Parse, whatever the request culture.
                return FirstPageIndex.ToString(CultureInfo.InvariantCulture)
                    + separator + LastPageIndex.ToString(CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Gets the index of the first page in the Range.
            /// </summary>
            /// <value>The index of the first page in the Range.</value>
            public int FirstPageIndex
            {
                get { return this.firstPageIndex; }
            }

            /// <summary>
            /// Gets the index of the last page in the Range.
            /// </summary>
            /// <value>The index of the last page in the Range.</value>
            public int LastPageIndex
            {
                get { return this.lastPageIndex; }
            }

            /// <summary>
            /// Indicates whether the current object is equal to another object of the same type.
            /// </summary>
            /// <param name="obj">An object to compare with this object.</param>
            /// <returns>
            /// true if the current object is equal to the other parameter; otherwise, false.
            /// </returns>
            public bool Equals(PageRange obj)
            {
                if (object.ReferenceEquals(null, obj))
                {
                    return false;
                }
                if (object.ReferenceEquals(this, obj))
                {
                    return true;
                }
                return obj.firstPageIndex == this.firstPageIndex && obj.lastPageIndex == this.lastPageIndex;
            }

            /// <summary>
            /// Parses the specified string.
            /// </summary>
            /// <param name="str">The string to parse.</param>
            /// <returns>A new instance of <see cref="PageRange"/>.</returns>
            public static PageRange Parse(string str)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(str, "str");

                string[] parts = str.Split(separator);
                // Exactly one separator is accepted. "1:2:3" and "12" are both rejected.
                if (parts.Length != 2)
                {
                    throw new FormatException(Strings.InvalidStringFormat);
                }

                int firstIndex;
                // NumberStyles.Integer allows a sign and surrounding whitespace. A negative value
                // reaches the constructor and is rejected there.
                if (!int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out firstIndex))
                {
                    throw new FormatException(Strings.InvalidStringFormat);
                }

                int lastIndex;
                if (!int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out lastIndex))
                {
                    throw new FormatException(Strings.InvalidStringFormat);
                }

                // Range errors from the constructor are rethrown as FormatException, so callers
                // handle one exception type for bad text.
                try
                {
                    return new PageRange(firstIndex, lastIndex);
                }
                catch (ArgumentException ex)
                {
                    throw new FormatException(Strings.InvalidStringFormat, ex);
                }
            }
        }
    }
}
