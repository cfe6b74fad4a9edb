namespace Daldalio.Adaxes.Directory.Ldap
{
    using System;
    using System.Text;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Represents an Active Directory extended distinguished name.
    /// </summary>
    /// <remarks>
    /// For details on the format see the following page:
    /// http://msdn.microsoft.com/en-us/library/cc223172.aspx
    /// </remarks>
    public sealed class ExtendedDN
    {
        private const string guidPrefix = "<GUID=";
        private const string sidPrefix = "<SID=";
        private const char suffix = '>';
        private const char separator = ';';

        private readonly Guid guid;
        private readonly Sid sid;
        private readonly string dn;


        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedDN"/> class.
        /// </summary>
        /// <param name="guid">GUID of the object.</param>
        /// <param name="dn">Regular distinguished name.</param>
        public ExtendedDN(Guid guid, string dn)
            : this(guid, null, dn)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedDN"/> class.
        /// </summary>
        /// <param name="guid">GUID of the object.</param>
        /// <param name="sid">SID of the object.</param>
        /// <param name="dn">Regular distinguished name.</param>
        public ExtendedDN(Guid guid, Sid sid, string dn)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(dn, nameof(dn));

            this.guid = guid;
            this.sid = sid;
            this.dn = dn;
        }


        /// <summary>
        /// Gets the GUID of the object.
        /// </summary>
        public Guid Guid
        {
            get { return this.guid; }
        }

        /// <summary>
        /// Gets the SID of the object.
        /// </summary>
        public Sid Sid
        {
            get { return this.sid; }
        }

        /// <summary>
        /// Gets the Regular distinguished name.
        /// </summary>
        public string DN
        {
            get { return this.dn; }
        }


        /// <summary>
        /// Returns a string which represents the instance of the <see cref="ExtendedDN"/> class.
        /// </summary>
        /// <returns>A string representation of this instance.</returns>
        public override string ToString()
        {
            var builder = new StringBuilder();

            // add the GUID portion
            builder.Append(guidPrefix);
            builder.Append(this.guid.ToString("D"));
            builder.Append(suffix);
            builder.Append(separator);

            // add the SID portion (optional)
            if (this.sid != null)
            {
                builder.Append(sidPrefix);
                builder.Append(this.sid);
                builder.Append(suffix);
                builder.Append(separator);
            }

            // add the distinguished name
            builder.Append(this.dn);

            return builder.ToString();
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current object.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object"/> is equal to the current object;
        /// otherwise, <c>false</c>.
        /// </returns>
        /// <param name="obj">The object to compare with the current object.</param>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((ExtendedDN) obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Multiplying by 397 before each XOR makes the hash depend on field order; a null SID
            // counts as 0.
            return (((this.guid.GetHashCode() * 397) ^ (this.sid != null ? this.sid.GetHashCode() : 0)) * 397)
                   ^ this.dn.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="ExtendedDN"/> is equal to the current object.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the specified <see cref="ExtendedDN"/> is equal to the current object;
        /// otherwise, <c>false</c>.
        /// </returns>
        /// <param name="other"><see cref="ExtendedDN"/> instance to compare with the current object.</param>
        public bool Equals(ExtendedDN other)
        {
            return other is not null &&
                   this.guid.Equals(other.guid) &&
                   Equals(this.sid, other.sid) &&
                   this.dn == other.dn;
        }



        /// <summary>
        /// Converts the specified string representation of an <see cref="ExtendedDN"/> to its
        /// <see cref="ExtendedDN"/> equivalent and returns a value that indicates whether the conversion
        /// succeeded.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="parsed">When this method returns, contains the <see cref="ExtendedDN"/> equivalent to the
        /// value contained in <paramref name="str"/>, if the conversion succeeded, or <code>null</code> if the
        /// conversion failed. The conversion fails if the <paramref name="str"/> parameter is <code>null</code>
        /// or is not of a correct format.
        /// This parameter is passed uninitialized; any value originally supplied in result will be overwritten.
        /// </param>
        /// <returns>True if the the conversion succeeded, otherwise False.</returns>
        public static bool TryParse(string str, out ExtendedDN parsed)
        {
            parsed = null;

            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            // parse the GUID portion
            if (!str.StartsWith(guidPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var pos = guidPrefix.Length;
            var suffixPos = str.IndexOf(suffix, pos);
            if (suffixPos < 0)
            {
                return false;
            }

            Guid guid;
            if (!Guid.TryParse(str.AsSpan(pos, suffixPos - pos), out guid))
            {
                return false;
            }

            // check that GUID is followed by a separator character
            pos = suffixPos + 1;
            // A GUID with no separator after it, such as "<GUID=...>" at the very end, is
            // rejected.
            if (pos >= str.Length || str[pos] != separator)
            {
                return false;
            }

            ++pos;

            // parse optional SID portion
            Sid sid = null;
            // The SID part is detected only right after the GUID separator; a SID placed anywhere
            // else is left inside the DN.
            if (str.AsSpan(pos).StartsWith(sidPrefix, StringComparison.OrdinalIgnoreCase))
            {
                pos += sidPrefix.Length;
                suffixPos = str.IndexOf(suffix, pos);
                if (suffixPos < 0)
                {
                    return false;
                }

                if (!Sid.TryParse(str.Substring(pos, suffixPos - pos), out sid))
                {
                    return false;
                }

                // check that SID is followed by a separator character
                pos = suffixPos + 1;
                if (pos >= str.Length || str[pos] != separator)
                {
                    return false;
                }

                pos++;
            }

            // the distinguished name portion
            var dn = str.Substring(pos);

            // An empty DN after the separators fails here instead of throwing in the constructor.
            if (string.IsNullOrEmpty(dn))
            {
                return false;
            }

            parsed = new ExtendedDN(guid, sid, dn);
            return true;
        }
    }
}
