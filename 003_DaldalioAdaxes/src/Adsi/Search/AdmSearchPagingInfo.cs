using System;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Adsi.Search
{
    /// <summary>
    /// Provides information required for paging in global catalog
    /// </summary>
    [Serializable]
    public class AdmSearchPagingInfo
    {
        /// <summary>
        /// Offset is 1-based: the first row is 1, not 0.
        /// </summary>
        int offset;
        int length;
        /// <summary>
        /// GetCookie and SetCookie copy the array, so callers never share it with this instance
        /// through them.
        /// </summary>
        byte[] cookie;




        /// <summary>
        /// Initializes a new instance of the AdmSearchPagingInfo class with the 
        /// specified <paramref name="offset"/> and <paramref name="length"/>.
        /// </summary>
        /// <param name="offset">Index of first row to be retrieved starting from 1.</param>
        /// <param name="length">The number of rows to get.</param>
        public AdmSearchPagingInfo(int offset, int length)
        {
            // Rejecting zero keeps offset 1-based; an offset of 0 would fall before the first row.
            if (offset <= 0)
            {
                throw new ArgumentOutOfRangeException("offset", Strings.ErrorParameterMustBePositive);
            }
            if (length <= 0)
            {
                throw new ArgumentOutOfRangeException("length", Strings.ErrorParameterMustBePositive);
            }
            this.offset = offset;
            this.length = length;
        }
        /// <summary>
        /// This overload stores the given cookie array as passed, without copying it.
        /// </summary>
        public AdmSearchPagingInfo(int offset, int length, byte[] cookie) : this(offset, length)
        {
            this.cookie = cookie;
        }
        /// <summary>
        /// Initializes a new instance of the AdmSearchPagingInfo class with the 
        /// specified <paramref name="other"/> paging info.
        /// </summary>
        /// <param name="other">Other paging info.</param>
        public AdmSearchPagingInfo(AdmSearchPagingInfo other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }
            this.offset = other.Offset;
            this.length = other.Length;
            // GetCookie returns a fresh copy, so the new instance and the source never share one
            // cookie array.
            this.cookie = other.GetCookie();
        }




        /// <summary>
        /// Gets or sets search offset.
        /// </summary>
        public int Offset
        {
            get
            {
                return this.offset;
            }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value", Strings.ErrorParameterMustBePositive);
                this.offset = value;
            }
        }

        /// <summary>
        /// Gets or sets search length.
        /// </summary>
        public int Length
        {
            get
            {
                return this.length;
            }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value", Strings.ErrorParameterMustBePositive);
                this.length = value;
            }
        }

        /// <summary>
        /// Gets paging cookie.
        /// </summary>
        public byte[] GetCookie()
        {
            // A null cookie stays null rather than becoming an empty array, so callers can still
            // tell "no cookie" from "empty cookie".
            if (this.cookie == null)
                return null;
            byte[] result = new byte[this.cookie.Length];
            this.cookie.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Sets paging cookie.
        /// </summary>
        public void SetCookie(byte[] value)
        {
            if (value == null)
            {
                this.cookie = null;
                return;
            }
            // Copy the array so later changes to the caller's array do not alter the stored paging
            // state.
            this.cookie = new byte[value.Length];
            value.CopyTo(this.cookie, 0);
        }
    }
}
