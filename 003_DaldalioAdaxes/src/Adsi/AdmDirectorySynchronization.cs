using System;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// AdmDirectorySynchronization class defines
    /// options for directory synchronization search.
    /// </summary>
    [Serializable]
    public class AdmDirectorySynchronization
    {
        private AdmDirectorySynchronizationOptions options;

        /// <summary>
        /// The cookie is copied on the way in and on the way out, so callers can't change the
        /// stored cookie through an array they hold.
        /// </summary>
        private byte[] cookie;

        /// <summary>
        /// Initializes a new instance of the AdmDirectorySynchronization class.
        /// </summary>
        public AdmDirectorySynchronization()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AdmDirectorySynchronization class.
        /// </summary>
        /// <param name="options">Options.</param>
        /// <param name="cookie">Cookie.</param>
        public AdmDirectorySynchronization(AdmDirectorySynchronizationOptions options, byte[] cookie)
        {
            this.options = options;
            this.SetCookie(cookie);
        }

        /// <summary>
        /// Initializes a new instance of the AdmDirectorySynchronization class.
        /// </summary>
        /// <param name="synchronization">Synchronization.</param>
        public AdmDirectorySynchronization(AdmDirectorySynchronization synchronization)
        {
            if (synchronization == null)
            {
                throw new ArgumentNullException("synchronization");
            }

            this.options = synchronization.Options;
            // GetCookie already returns a copy, so the two instances share no array.
            this.cookie = synchronization.GetCookie();
        }

        /// <summary>
        /// Gets or sets the value of the options.
        /// </summary>
        public AdmDirectorySynchronizationOptions Options
        {
            get => this.options;

            set => this.options = value;
        }

        /// <summary>
        /// Gets the value of the synchronization cookie.
        /// </summary>
        /// <returns>The BLOB value.</returns>
        public byte[] GetCookie()
        {
            if (this.cookie == null)
            {
                return null;
            }

            byte[] result = new byte[this.cookie.Length];
            this.cookie.CopyTo(result, 0);
            return result;
        }

        internal void SetCookie(byte[] value)
        {
            if (value == null)
            {
                this.cookie = null;
            }
            else
            {
                this.cookie = new byte[value.Length];
                value.CopyTo(this.cookie, 0);
            }
        }
    }
}
