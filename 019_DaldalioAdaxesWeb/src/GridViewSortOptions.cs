using System;
using System.Globalization;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web
{
    namespace Common.Controls.GridView
    {
        /// <summary>
        /// Defines column name and sort direction
        /// </summary>
        [Serializable]
        public sealed class GridViewSortOptions
        {
            /// <summary>
            /// Shared with Parse: ToString writes the column, this character, then the numeric
            /// direction.
            /// </summary>
            private const char separator = ':';

            private string columnName;
            private SortDirection direction;

            /// <summary>
            /// Initializes a new instance of the <see cref="GridViewSortOptions"/> class.
            /// </summary>
            /// <param name="columnName">The sort column name.</param>
            /// <param name="direction">The sort direction.</param>
            public GridViewSortOptions(string columnName, SortDirection direction)
            {
                // A sort option always names a column; an empty name is rejected here, and so is
                // one produced by Parse.
                ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");

                this.columnName = columnName;
                this.direction = direction;
            }

            /// <summary>
            /// Formats this instance into a string.
            /// </summary>
            /// <returns>
            /// The instance in a string.
            /// </returns>
            public override string ToString()
            {
                // Example: column "Name" with direction value 1 gives "Name:1". The invariant
                // culture keeps the text the same on any server culture, so Parse can read it
                // back.
                return columnName + separator.ToString(CultureInfo.InvariantCulture) + ((int)direction).ToString(CultureInfo.InvariantCulture);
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
                // Only an exact type match counts as equal, so that Equals stays symmetric.
                if (obj.GetType() != typeof(GridViewSortOptions))
                {
                    return false;
                }
                return this.Equals((GridViewSortOptions)obj);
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
                    // 397 is an odd multiplier that spreads the column hash before it is combined
                    // with the direction. unchecked lets the product wrap without throwing.
                    return ((this.columnName != null ? this.columnName.GetHashCode() : 0) * 397) ^ this.direction.GetHashCode();
                }
            }

            /// <summary>
            /// Gets the sort column name.
            /// </summary>
            public string ColumnName
            {
                get { return this.columnName; }
            }

            /// <summary>
            /// Gets the sort direction.
            /// </summary>
            /// <value>The sort direction.</value>
            public SortDirection Direction
            {
                get { return this.direction; }
            }

            /// <summary>
            /// Indicates whether the current object is equal to another object of the same type.
            /// </summary>
            /// <param name="obj">An object to compare with this object.</param>
            /// <returns>
            /// true if the current object is equal to the other parameter; otherwise, false.
            /// </returns>
            public bool Equals(GridViewSortOptions obj)
            {
                if (object.ReferenceEquals(null, obj))
                {
                    return false;
                }
                if (object.ReferenceEquals(this, obj))
                {
                    return true;
                }
                return object.Equals(obj.columnName, this.columnName) && object.Equals(obj.direction, this.direction);
            }

            /// <summary>
            /// Parses the specified string.
            /// </summary>
            /// <param name="str">The string to parse.</param>
            /// <returns>A new instance of <see cref="GridViewSortOptions"/>.</returns>
            public static GridViewSortOptions Parse(string str)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(str, "str");

                // The last separator is used so that column names that contain ':' survive a round
                // trip. Example: "a:b:1" gives column "a:b" and direction 1.
                int index = str.LastIndexOf(separator);
                if (index < 0)
                {
                    throw new FormatException(Strings.InvalidStringFormat);
                }
                // A trailing separator leaves no direction digits. A leading separator gives an
                // empty column name, which the constructor rejects.
                if (index == str.Length - 1)
                {
                    throw new FormatException(Strings.InvalidStringFormat);
                }

                string columnName = str.Substring(0, index);
                string directionStr = str.Substring(index + 1);

                // Throws FormatException if the text after the separator is not an integer.
                SortDirection direction = (SortDirection)int.Parse(directionStr, CultureInfo.InvariantCulture);

                return new GridViewSortOptions(columnName, direction);
            }
        }
    }
}
