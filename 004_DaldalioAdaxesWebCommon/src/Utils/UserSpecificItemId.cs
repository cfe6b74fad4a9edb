namespace Daldalio.Adaxes.Web.Common.Utils
{
    using System;
    using System.Globalization;
    using Daldalio.Adaxes.Web.Core.Utils;

    /// <summary>
    /// Represents an id for items in cache that are user specific.
    /// </summary>
    public readonly struct UserSpecificItemId
    {
        private readonly Guid itemId;
        private readonly Adsi.Sid userSid;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserSpecificItemId"/> struct.
        /// </summary>
        /// <param name="itemId">The id of the item in cache.</param>
        /// <param name="userSid">The sid of the user.</param>
        public UserSpecificItemId(Guid itemId, Adsi.Sid userSid)
        {
            // The SID must be non-null; equality and hashing depend on it.
            if (userSid == null)
            {
                throw new ArgumentNullException("userSid");
            }

            this.itemId = itemId;
            this.userSid = userSid;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj is UserSpecificItemId)
            {
                var other = (UserSpecificItemId)obj;
                return Equals(other);
            }

            return false;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // The multiplier keeps swapped or related component hashes from cancelling each other
            // out under XOR.
            return (this.itemId.GetHashCode() * 397) ^ this.userSid.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Example output: 32 hex digits of the GUID, a hyphen, then the SID's string form.
            return this.itemId.ToString("N", CultureInfo.InvariantCulture) + "-" + this.userSid;
        }

        /// <summary>
        /// Gets the id of the item in cache.
        /// </summary>
        /// <value>The id of the item in cache.</value>
        public Guid ItemId
        {
            get { return this.itemId; }
        }

        /// <summary>
        /// Gets the sid of the user.
        /// </summary>
        /// <value>The sid of the user.</value>
        public Adsi.Sid UserSid
        {
            get { return this.userSid; }
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        ///                 </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(UserSpecificItemId other)
        {
            // A default-constructed struct has a null SID; object.Equals handles that case without
            // throwing.
            return this.itemId.Equals(other.itemId) && object.Equals(this.userSid, other.userSid);
        }
    }
}
