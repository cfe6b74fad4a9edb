using System;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// AdmDirectoryVirtualListView class defines
    /// a virtual list view of search results.
    /// </summary>
    [Serializable]
    public class AdmDirectoryVirtualListView
    {
        private int afterCount;

        private int approximateTotal;

        private int beforeCount;

        private byte[] context;

        private int offset;

        private string target;

        /// <summary>
        /// Initializes a new instance of the AdmDirectoryVirtualListView class.
        /// </summary>
        public AdmDirectoryVirtualListView()
        {
            // The default context is empty, not null; only SetContext(null) can make it null.
            this.context = Array.Empty<byte>();
        }

        /// <summary>
        /// Initializes a new instance of the AdmDirectoryVirtualListView class.
        /// </summary>
        /// <param name="context">Virtual list search request context.</param>
        public AdmDirectoryVirtualListView(byte[] context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The context array is copied, so later changes to the caller's array have no effect
            // here.
            this.SetContext(context);
        }

        /// <summary>
        /// Initializes a new instance of the AdmDirectoryVirtualListView class.
        /// </summary>
        /// <param name="view">The AdmDirectoryVirtualListView object with settings
        /// to be copied to the creating object.</param>
        public AdmDirectoryVirtualListView(AdmDirectoryVirtualListView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            this.afterCount = view.AfterCount;
            this.approximateTotal = view.ApproximateTotal;
            this.beforeCount = view.BeforeCount;
            this.context = view.GetContext();
            // The field is read directly; it holds the same value as the Offset property.
            this.offset = view.offset;
            this.target = view.Target;
        }

        /// <summary>
        /// Gets or sets the after count.
        /// </summary>
        /// <value>The after count.</value>
        public int AfterCount
        {
            get => this.afterCount;

            set
            {
                // Zero is allowed despite the message name; only negative values are rejected.
                if (value < 0)
                {
                    throw new ArgumentException(Strings.ErrorPropertyMustBePositive);
                }

                this.afterCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the approximate total.
        /// </summary>
        /// <value>The approximate total.</value>
        public int ApproximateTotal
        {
            get => this.approximateTotal;

            set
            {
                if (value < 0)
                {
                    throw new ArgumentException(Strings.ErrorPropertyMustBePositive);
                }

                this.approximateTotal = value;
            }
        }

        /// <summary>
        /// Gets or sets the before count.
        /// </summary>
        /// <value>The before count.</value>
        public int BeforeCount
        {
            get => this.beforeCount;

            set
            {
                if (value < 0)
                {
                    throw new ArgumentException(Strings.ErrorPropertyMustBePositive);
                }

                this.beforeCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the offset within the search result set.
        /// </summary>
        /// <value>The offset within the search result set.</value>
        public int Offset
        {
            get => this.offset;

            set
            {
                if (value < 0)
                {
                    throw new ArgumentException(Strings.ErrorPropertyMustBePositive);
                }

                this.offset = value;
            }
        }

        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        /// <value>The target.</value>
        public string Target
        {
            get => this.target;

            set => this.target = value;
        }

        /// <summary>
        /// Gets the virtual list search request context.
        /// </summary>
        /// <returns>Virtual list search request context.</returns>
        public byte[] GetContext()
        {
            // A null context is returned as null rather than as an empty array.
            if (this.context == null)
            {
                return null;
            }

            // A defensive copy, so callers can't change the stored context.
            var result = new byte[this.context.Length];
            this.context.CopyTo(result, 0);
            return result;
        }

        internal void SetContext(byte[] value)
        {
            if (value == null)
            {
                this.context = null;
            }
            else
            {
                this.context = new byte[value.Length];
                value.CopyTo(this.context, 0);
            }
        }
    }
}
