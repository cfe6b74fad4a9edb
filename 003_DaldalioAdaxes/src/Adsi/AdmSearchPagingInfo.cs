/*
 * Describes one page of a search as a positive offset and length plus an optional cookie byte
 * array. The constructors and both setters reject zero or negative numbers with
 * ArgumentOutOfRangeException, so a stored offset or length is always at least 1. GetCookie and
 * SetCookie copy the bytes in each direction, and the copy constructor reads the cookie through
 * GetCookie.
 */
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Adsi
{
    [System.Serializable]
    public class AdmSearchPagingInfo
    {
        public AdmSearchPagingInfo(int offset, int length)
        {
            // Zero is rejected as well as negatives, so the smallest valid offset is 1; for
            // example, new AdmSearchPagingInfo(0, 10) throws.
            if (offset <= 0) {
                throw new System.ArgumentOutOfRangeException(
                    "offset", Strings.ErrorParameterMustBePositive);
            }

            if (length <= 0) {
                throw new System.ArgumentOutOfRangeException(
                    "length", Strings.ErrorParameterMustBePositive);
            }

            this.offset = offset;
            this.length = length;
        }

        public AdmSearchPagingInfo(int offset, int length, byte[] cookie)
            : this(offset, length)
        {
            // The (offset, length) constructor runs first, so its range checks apply before the
            // cookie is stored.
            this.cookie = cookie;
        }

        public AdmSearchPagingInfo(AdmSearchPagingInfo other)
        {
            if (other == null) {
                throw new System.ArgumentNullException("other");
            }

            this.offset = other.Offset;
            this.length = other.Length;
            // Going through GetCookie gives this instance its own array, separate from the one
            // held by other.
            this.cookie = other.GetCookie();
        }

        public int Offset
        {
            get { return this.offset; }
            set
            {
                // This check tests the incoming value.
                if (value <= 0) {
                    throw new System.ArgumentOutOfRangeException(
                        "value", Strings.ErrorParameterMustBePositive);
                }

                this.offset = value;
            }
        }

        public int Length
        {
            get { return this.length; }
            set
            {
                // This check tests the incoming length.
                if (value <= 0) {
                    throw new System.ArgumentOutOfRangeException(
                        "value", Strings.ErrorParameterMustBePositive);
                }

                this.length = value;
            }
        }

        public byte[] GetCookie()
        {
            // A null cookie comes back as null rather than as an empty array, while a zero-length
            // cookie comes back as a new zero-length array.
            if (this.cookie == null) {
                return null;
            }

            var result = new byte[this.cookie.Length];
            this.cookie.CopyTo(result, 0);
            return result;
        }

        public void SetCookie(byte[] value)
        {
            if (value == null) {
                this.cookie = null;
            } else {
                // The bytes are copied, so later changes to the caller's array do not alter the
                // stored cookie.
                this.cookie = new byte[value.Length];
                value.CopyTo(this.cookie, 0);
            }
        }

        #region Fields

        private int offset;
        private int length;
        private byte[] cookie;

        #endregion
    }
}
