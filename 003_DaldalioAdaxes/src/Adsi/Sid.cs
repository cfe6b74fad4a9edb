using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Linq;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// ADSI Security Identifier
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(SidTypeConverter))]
    [JsonConverter(typeof(TypeDescriptorAdapterJsonConverter<Sid>))]
    public class Sid : ISerializable, IComparable<Sid>
    {
        /// <summary>
        /// SID of the owner
        /// </summary>
        public static readonly Sid OwnerSid = new Sid("S-1-9-1");
        /// <summary>
        /// SID of the manager
        /// </summary>
        public static readonly Sid ManagerSid = new Sid("S-1-9-2");
        /// <summary>
        /// SID of the secretary
        /// </summary>
        public static readonly Sid SecretarySid = new Sid("S-1-9-3");
        /// <summary>
        /// SID of the assistant
        /// </summary>
        public static readonly Sid AssistantSid = new Sid("S-1-9-4");

        /// <summary>
        /// Revision
        /// </summary>
        public const byte Revision = 1;

        /// <summary>
        /// Length of authority
        /// </summary>
        public const byte AuthorityLength = 6;

        /// <summary>
        /// Security.AppPackage Authority (used to create App SIDS)
        /// </summary>
        internal static readonly byte[] SecurityAppPackageAuthority = new byte[]
        {
            // SID_IDENTIFIER_AUTHORITY that is identified as "Security Application Package Authority"
            // (last sub-authority component can be used to identify specific application).
            0, 0, 0, 0, 0, 15
        };

        /// <summary>
        /// Every member of this class delegates to this wrapped instance; it is assigned once in
        /// each constructor and never replaced.
        /// </summary>
        private readonly SecurityIdentifier securityIdentifier;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="binaryForm">Binary form of the SID</param>
        public Sid(IntPtr binaryForm)
        {
            securityIdentifier = new SecurityIdentifier(binaryForm);
        }
            
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sddlForm">The SID in SDDL format</param>
        public Sid(string sddlForm)
        {
            securityIdentifier = new SecurityIdentifier(sddlForm);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="binaryForm">Binary representation of the SID</param>
        /// <param name="offset">The offset into the binaryForm array at which to begin reading the SID information</param>
        public Sid(byte[] binaryForm, int offset)
        {
            securityIdentifier = new SecurityIdentifier(binaryForm, offset);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="binaryForm">Binary representation of the SID, read from its start</param>
        public Sid(byte[] binaryForm) : this(binaryForm, 0)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sidType">One of the values in the WellKnownSidType enumeration</param>
        /// <param name="domainSid">The domain SID relative to which the new SidIdentifier has to be created</param>
        public Sid(WellKnownSidType sidType, Sid domainSid)
        {
            securityIdentifier = new SecurityIdentifier(sidType, domainSid == null
                ? null
                : domainSid.SecurityIdentifier);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sidType">One of the values in the WellKnownSidType enumeration that needs no domain SID</param>
        public Sid(WellKnownSidType sidType) : this(sidType, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sid">Security identifier instance</param>
        public Sid(SecurityIdentifier sid)
        {
            if (sid == null)
            {
                // The parameter is named sid, but the exception reports the serialization key
                // "sid", which happens to match.
                throw new ArgumentNullException(SerializationName);
            }
            securityIdentifier = sid;
        }

        private const string SerializationName = "sid";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="info"/> parameter is null</exception>
        protected Sid(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            // Reads the byte array written by GetObjectData under the same key; the SID always
            // starts at offset 0 of that array.
            var sidBin = (byte[])info.GetValue(SerializationName, typeof(byte[]));
            securityIdentifier = new SecurityIdentifier(sidBin, 0);
        }

        /// <summary>
        /// The maximum possible length of the binary representation of the SID is returned. 
        /// No overflow will occur on subsequent writes as long as the buffer size is at least this long.
        /// </summary>
        public static int MaxBinaryLength
        {
            get
            {
                return SecurityIdentifier.MaxBinaryLength;
            }
        }

        /// <summary>
        /// The minimum possible length of the binary representation of the SID is returned. 
        /// No overflow will occur on subsequent reads as long as the buffer contains at least 
        /// this much data.
        /// </summary>
        public static int MinBinaryLength
        {
            get
            {
                return SecurityIdentifier.MinBinaryLength;
            }
        }

        private const long ntAuthority = 5;
        private const int bultinSubAuthority = 32; /* BUILTIN */
        private const int appPoolSubAuthority = 82; /* NT SERVICE */

        /// <summary>
        /// The domain portion of the SID, if it exists. Returns null if the SID does not have a domain portion, or if it is not recognized.
        /// Examples of SIDs that have a domain portion are account SIDs, and SIDs specific to a domain, such as the local administrator group, 
        /// DC_NAME\Administrators. An example of SID that does not have a domain portion is S-1-1,SECURITY_WORLD. 
        /// </summary>
        public Sid AccountDomainSid
        {
            get
            {
                // App package SIDs (authority 15) are handled here first, and only SIDs with
                // exactly five sub-authorities yield a domain part.
                if (SidParsed.TryCreate(GetBinaryForm(), out var sidParsed)
                    && ByteArrayComparer.Default.Equals(sidParsed.Authority, SecurityAppPackageAuthority))
                {
                    if (sidParsed.SubAuthorities.Count != 5)
                    {
                        return null;
                    }

                    // https://docs.microsoft.com/en-us/windows/win32/secauthz/well-known-sids
                    // for application capabilities we only truncate to ALL APPLICATION PACKAGES: S-1-15-2
                    for (var i = sidParsed.SubAuthorities.Count - 1; i >= 1; i--)
                    {
                        sidParsed.SubAuthorities.RemoveAt(i);
                    }

                    return new Sid(sidParsed.ToBinary(), 0);
                }

                // For all other authorities the answer comes from SecurityIdentifier, and null
                // stays null instead of being wrapped.
                var accountDomainSid = securityIdentifier.AccountDomainSid;
                return accountDomainSid == null
                    ? null
                    : new Sid(accountDomainSid);
            }
        }

        /// <summary>
        /// Length of the binary representation of the SID.
        /// </summary>
        public int BinaryLength
        {
            get
            {
                return securityIdentifier.BinaryLength;
            }
        }

        /// <summary>
        /// SID in SDDL format.
        /// </summary>
        public string Value
        {
            get
            {
                return securityIdentifier.Value;
            }
        }

        /// <summary>
        /// SecurityIdetifier instance
        /// </summary>
        public SecurityIdentifier SecurityIdentifier
        {
            get
            {
                return securityIdentifier;
            }
        }

        /// <summary>
        /// Compares this instance with the specified object and returns true if they are equivalent, and false if they are not.
        /// </summary>
        /// <param name="obj">The object on which to perform the comparison.</param>
        /// <returns>True if the instance is equal to the specified object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            var sid = obj as Sid;
            if (sid == null)
            {
                return false;
            }

            // Equality, hashing and ordering all come from the wrapped SecurityIdentifier, so they
            // stay consistent with each other.
            return securityIdentifier.Equals(sid.securityIdentifier);
        }

        /// <summary>
        /// Returns the hash code for this instance. This is used when an instance is added to a hash table.
        /// </summary>
        /// <returns>A hash code for the current Sid instance.</returns>
        public override int GetHashCode()
        {
            return securityIdentifier.GetHashCode();
        }

        /// <summary>
        /// Converts the Sid instance to the SDDL form. For example, S-1-5-21-2127521184-1604012920-1887927527-19009.
        /// </summary>
        /// <returns>The SDDL form.</returns>
        public override string ToString()
        {
            return securityIdentifier.ToString();
        }

        /// <summary>
        /// Compares this instance with a specified SID instance
        /// </summary>
        /// <param name="other">SID to compare</param>
        /// <returns>
        /// 0,  if the instance is equal to sid;
        /// positive number,  if the instance is greater than sid;
        /// negative number, if the instance is less than sid
        /// </returns>
        public int CompareTo(Sid other)
        {
            if (other == null)
            {
                // Null sorts before every SID, so this instance compares as greater.
                return 1;//everything is greater that null
            }
            else
            {
                return securityIdentifier.CompareTo(other.securityIdentifier);
            }
        }

        /// <summary>
        /// Gets the Sid object data
        /// </summary>
        /// <param name="info">SerializationInfo object from which to get data</param>
        /// <param name="context">StreamingContext from which to get data</param>
        /// <exception cref="ArgumentNullException"><paramref name="info"/> parameter is null</exception>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            // Sized from BinaryLength so the array holds exactly the SID with no trailing bytes,
            // which the deserializing constructor relies on.
            var sidBin = new byte[securityIdentifier.BinaryLength];
            securityIdentifier.GetBinaryForm(sidBin, 0);
            info.AddValue(SerializationName, sidBin);
        }

        /// <summary>
        /// Returns a byte array representing the Sid instance and starting from the specified offset.
        /// </summary>
        /// <param name="binaryForm">Byte array in which to store a binary representation of the SecurityIdentifier</param>
        /// <param name="offset">The zero-based offset into the binaryForm array at which to begin storing the binary representation of the SecurityIdentifier</param>
        /// <exception cref="ArgumentNullException">binaryForm is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">offset is less than zero -or- offset + BinaryLength is greater than the length of the binaryForm array</exception>
        public void GetBinaryForm(byte[] binaryForm, int offset)
        {
            securityIdentifier.GetBinaryForm(binaryForm, offset);
        }

        /// <summary>
        /// Returns the binary representation of the Sid instance
        /// </summary>
        public byte[] GetBinaryForm()
        {
            byte[] result = new byte[securityIdentifier.BinaryLength];
            securityIdentifier.GetBinaryForm(result, 0);
            return result;
        }

        /// <summary>
        /// Checks if the SID has an account (computer or user) domain sub-authority
        /// </summary>
        public bool IsAccountSid()
        {
            // Any SID with a domain part counts, including the shortened app package form returned
            // by AccountDomainSid.
            return AccountDomainSid != null;
        }

        /// <summary>
        /// To determine whether the SID is a well known built-in SID or not
        /// </summary>
        public bool IsBuiltin()
        {
            return CheckAuthorities(ntAuthority, bultinSubAuthority);
        }

        /// <summary>
        /// To determine whether the SID is an application pool SID or not
        /// </summary>
        public bool IsAppPool()
        {
            return CheckAuthorities(ntAuthority, appPoolSubAuthority);
        }

        /// <summary>
        /// Returns true if "this" domain SID is same as "sid" domain SID. Otherwise, returns false. 
        /// Both domain SIDs are searched from "sid" and "this" and what is returned depends on this search result.
        /// </summary>
        /// <param name="sid">Account domain or any other SID</param>
        /// <returns>True if the SIDs are equal, otherwise false</returns>
        public bool IsEqualDomainSid(SecurityIdentifier sid)
        {
            return securityIdentifier.IsEqualDomainSid(sid);
        }

        /// <summary>
        /// Determines whether the SID instance can be converted to the specified type.
        /// </summary>
        /// <param name="targetType">The type to which the current instance is to be converted</param>
        /// <returns>
        /// true if the SID instance can be converted to the specified type 
        /// (that is, Translate methd called with this type will return non-null result); 
        /// otherwise, false.
        /// </returns>
        public bool IsValidTargetType(Type targetType)
        {
            return securityIdentifier.IsValidTargetType(targetType);
        }

        /// <summary>
        /// Returns true if this instance is the specified well known type. Otherwise, returns false. 
        /// </summary>
        /// <param name="type">WellKnownSidType to match</param>
        public bool IsWellKnown(WellKnownSidType type)
        {
            return securityIdentifier.IsWellKnown(type);
        }

        /// <summary>
        /// Returns the account corresponding to the SID instance, with explicit information about the source of account name translation.
        /// </summary>
        /// <param name="targetType">The target type, typeof(NTAccount) or typeof(SecurityIdentifier)</param>
        /// <returns>
        /// An IdentityReference that represents the account corresponding to the SID instance. 
        /// The final type of the returned object can be either IdentityReference, SecurityIdentifier or NTAccount.
        /// </returns>
        public IdentityReference Translate(Type targetType)
        {
            return securityIdentifier.Translate(targetType);
        }

        /// <summary>
        /// Tries to create a <see cref="Sid"/> from <paramref name="str"/>.
        /// </summary>
        /// <param name="str">The SID or account name.</param>
        /// <param name="sid">SID</param>
        /// <returns><see langword="true"/> if succeeded.</returns>
        public static bool TryParse(string str, out Sid sid)
        {
            // Only strings starting with "S-" are tried, so account names fail here without the
            // cost of an exception.
            if (string.IsNullOrEmpty(str)
                || !str.StartsWith("S-", StringComparison.OrdinalIgnoreCase))
            {
                sid = null;
                return false;
            }

            try
            {
                sid = new Sid(str);
                return true;
            }
            catch (Exception)
            {
                sid = null;
                return false;
            }
        }

        /// <summary>
        /// ==.
        /// </summary>
        public static bool operator ==(Sid left, Sid right)
        {
            // Goes through object.Equals(object, object), which treats two nulls as equal and a
            // single null as unequal without calling Equals on null.
            return Equals(left, right);
        }

        /// <summary>
        /// !=.
        /// </summary>
        public static bool operator !=(Sid left, Sid right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Reads the raw binary layout: revision byte, sub-authority count, a 6-byte big-endian
        /// authority, then little-endian 32-bit sub-authorities; only the first sub-authority is
        /// compared.
        /// </summary>
        private bool CheckAuthorities(long authority, int subAuthority)
        {
            var binaryForm = new byte[BinaryLength];
            GetBinaryForm(binaryForm, 0);

            const int revisionOffset = 0;
            if (binaryForm[revisionOffset] != Revision)
            {
                return false;
            }

            const int subAuthorityCountOffset = 1;
            const int maxSubAuthorityCount = 15;
            var subAuthorityCount = binaryForm[subAuthorityCountOffset];
            if (subAuthorityCount > maxSubAuthorityCount)
            {
                return false;
            }

            const int authorityOffset = 2;
            // Bytes 2 and 3 are shifted by 8 and 0, and bytes 4 and 5 are also shifted by 8 and 0,
            // so both pairs land in the same low bits. For the NT authority 0,0,0,0,0,5 the sum is
            // 5.
            var authorityNtAuthority = (binaryForm[authorityOffset] << 8) + binaryForm[authorityOffset + 1]
                                       + (binaryForm[authorityOffset + 2] << 24)
                                       + (binaryForm[authorityOffset + 3] << 16)
                                       + (binaryForm[authorityOffset + 4] << 8) + binaryForm[authorityOffset + 5];
            if (authorityNtAuthority != authority)
            {
                return false;
            }

            // A SID with no sub-authorities has no first sub-authority to compare, so it cannot
            // match.
            if (subAuthorityCount == 0)
            {
                return false;
            }

            const int subAuthorityOffset = 8;
            // The first sub-authority is little-endian, so for example bytes 20 00 00 00 give 32,
            // the BUILTIN value.
            int subAuthority0 = binaryForm[subAuthorityOffset] + (binaryForm[subAuthorityOffset + 1] << 8)
                                + (binaryForm[subAuthorityOffset + 2] << 16)
                                + (binaryForm[subAuthorityOffset + 3] << 24);
            return subAuthority0 == subAuthority;
        }

        /// <summary>
        /// This is a mutable decoded copy of a binary SID, used so sub-authorities can be removed
        /// and the result written back to binary form.
        /// </summary>
        private class SidParsed
        {
            private const int subAuthorityLength = 4;

            public byte Revision { get; set; }

            public byte[] Authority { get; set; }

            public List<int> SubAuthorities { get; }

            public SidParsed()
            {
                SubAuthorities = new List<int>();
            }

            public static bool TryCreate(byte[] binaryForm, out SidParsed result)
            {
                result = null;

                var offset = 0;

                // Every field is length-checked before it is read, so a truncated buffer returns
                // false instead of throwing.
                if (binaryForm.Length <= offset)
                    return false;
                var revision = binaryForm[offset];
                offset += sizeof(byte);

                if (binaryForm.Length <= offset)
                    return false;
                var subAuthoritiesCount = binaryForm[offset];
                offset += sizeof(byte);

                if (binaryForm.Length < offset + AuthorityLength)
                    return false;

                var authority = new byte[AuthorityLength];

                Array.Copy(binaryForm, offset, authority, 0, authority.Length);
                offset += AuthorityLength;

                result = new SidParsed
                {
                    Revision = revision,
                    Authority = authority
                };

                var subAuthorityBytes = new byte[subAuthorityLength];
                for (var j = 0; j < subAuthoritiesCount; j++)
                {
                    if (binaryForm.Length < offset + subAuthorityLength)
                    {
                        // If the data runs out partway through the sub-authorities, the partly
                        // filled result is discarded.
                        result = null;
                        return false;
                    }

                    Array.Copy(binaryForm, offset, subAuthorityBytes, 0, subAuthorityBytes.Length);
                    // Sub-authorities are stored little-endian, so on big-endian machines they are
                    // reversed before BitConverter reads them.
                    if (!BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(subAuthorityBytes);
                    }

                    var subAuthority = BitConverter.ToInt32(subAuthorityBytes, 0);
                    result.SubAuthorities.Add(subAuthority);

                    offset += subAuthorityLength;
                }

                return true;
            }

            public byte[] ToBinary()
            {
                // The size is revision + count + authority + 4 bytes per sub-authority; for
                // example, one sub-authority needs 1+1+6+4 = 12 bytes.
                var result = new byte[1 + 1 + AuthorityLength + subAuthorityLength * SubAuthorities.Count];

                var offset = 0;

                // Always writes the constant revision instead of the parsed Revision property.
                result[offset] = Sid.Revision;
                offset++;

                // The count is cast to a byte, so more than 255 sub-authorities would be cut
                // short.
                result[offset] = (byte)SubAuthorities.Count;
                offset++;

                Authority.CopyTo(result, offset);
                offset += AuthorityLength;

                for (var i = 0; i < SubAuthorities.Count; i++)
                {
                    var subAuthority = SubAuthorities[i];

                    var subAuthorityBytes = BitConverter.GetBytes(subAuthority);

                    if (!BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(subAuthorityBytes);
                    }

                    subAuthorityBytes.CopyTo(result, offset);
                    offset += subAuthorityLength;
                }

                return result;
            }
        }
    }
}
