using System;
using System.Globalization;

namespace Daldalio.Adaxes.Web
{
    namespace Common.Controls.GridView
    {
        /// <summary>
        /// Represents an item in a <see cref="PageBar"/>.
        /// </summary>
        public sealed class PageBarDataItem
        {
            /// <summary>
            /// Null marks the separator item, which links to no page.
            /// </summary>
            private int? pageIndex;
            private string text;

            /// <summary>
            /// Initializes a new instance of the <see cref="PageBarDataItem"/> class.
            /// </summary>
            /// <param name="index">A page index.</param>
            /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is negative.</exception>
            public PageBarDataItem(int index)
            {
                if (index < 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                this.pageIndex = index;
                // The label is 1-based. Example: index 0 is shown as "1".
                this.text = (index + 1).ToString(CultureInfo.CurrentCulture);
            }

            /// <summary>
            /// Created once through the private constructor and shared, so every separator is the
            /// same instance.
            /// </summary>
            private static PageBarDataItem separator = new PageBarDataItem();

            private PageBarDataItem()
            {
                this.pageIndex = null;
                this.text = "...";
            }

            /// <summary>
            /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
            /// </summary>
            /// <param name="obj">The obj to compare with the current object.</param>
            /// <returns>
            /// True if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
            /// </returns>
            public override bool Equals(object obj)
            {
                // Object's Equals is reference equality, so the same instance returns true
                // quickly.
                if (base.Equals(obj))
                {
                    return true;
                }

                PageBarDataItem anotherItem = obj as PageBarDataItem;
                if (anotherItem == null)
                {
                    return false;
                }
                return this.PageIndex.Equals(anotherItem.PageIndex)
                    && this.Text.Equals(anotherItem.Text, StringComparison.Ordinal);
            }

            /// <summary>
            /// Serves as a hash function for a particular type.
            /// </summary>
            /// <returns>
            /// A hash code for the current <see cref="T:System.Object"></see>.
            /// </returns>
            public override int GetHashCode()
            {
                // The separator hashes its null index as 0.
                return (this.PageIndex ?? 0) ^ this.Text.GetHashCode();
            }

            /// <summary>
            /// Gets a page index.
            /// </summary>
            public int? PageIndex
            {
                get { return this.pageIndex; }
            }

            /// <summary>
            /// Gets a text.
            /// </summary>
            public string Text
            {
                get { return this.text; }
            }

            /// <summary>
            /// Gets <see cref="PageBarDataItem"/> object, that
            /// represents separator in a <see cref="PageBar"/>.
            /// </summary>
            public static PageBarDataItem Separator
            {
                get
                {
                    return PageBarDataItem.separator;
                }
            }
        }
    }
}
