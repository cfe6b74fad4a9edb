/*
 * Converts security descriptors between three forms. Binary and SDDL input is parsed into a
 * RawSecurityDescriptor and then copied into an AdmSecurityDescriptor whose ACLs are
 * AdsAccessControlEntry collections. In the other direction, an ADSI IADsSecurityDescriptor is
 * rebuilt as a RawSecurityDescriptor and serialized to bytes. Trustees are strings on the ADSI
 * side and SecurityIdentifier objects on the raw side; ConvertStringToSecurityIdentifier and
 * ConvertSecurityIdentifierToString bridge the two. Each ACE becomes a CommonAce, or an ObjectAce
 * when it carries object-type flags.
 */
using System;
using System.Collections;
using System.Security.AccessControl;
using System.Security.Principal;

using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils
{
    /// <summary>
    /// Provides helper methods to convert security descriptor's forms.
    /// </summary>
    internal static class SecurityDescriptorConvertor
    {
        /// <summary>
        /// Win32 code turned into an HRESULT with ComHresult.FromWin32 when an account name cannot
        /// be resolved to a SID.
        /// </summary>
        private const int ERROR_NONE_MAPPED = 1337;

        /// <summary>
        /// HRESULT used when an ACE's ObjectType or InheritedObjectType string cannot be parsed as
        /// a GUID.
        /// </summary>
        private const int CO_E_CLASSSTRING = unchecked((int)0x800401F3);

        /// <summary>
        /// HRESULT used when an ADSI ACE type has no AceQualifier mapping.
        /// </summary>
        private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);

        /// <summary>
        /// Converts a <paramref name="source"/> in the binary form to an <see cref="AdmSecurityDescriptor"/>.
        /// </summary>
        /// <param name="source">The security descriptor in the binary form.</param>
        /// <returns>The <see cref="AdmSecurityDescriptor"/> instance which calculated using the <paramref name="source"/>.</returns>
        public static AdmSecurityDescriptor ConvertBinaryFormToSecurityDescriptor(byte[] source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // Parses the self-relative binary descriptor starting at offset 0 of the array.
            return ConvertToSecurityDescriptor(new RawSecurityDescriptor(source, 0));
        }

        /// <summary>
        /// Converts a <paramref name="sddlForm"/> in the SDDL form to an <see cref="AdmSecurityDescriptor"/>.
        /// </summary>
        /// <param name="sddlForm">The security descriptor in the SDDL form.</param>
        /// <returns>The <see cref="AdmSecurityDescriptor"/> instance which calculated using the <paramref name="sddlForm"/>.</returns>
        public static AdmSecurityDescriptor ConvertSddlFormToSecurityDescriptor(string sddlForm)
        {
            if (sddlForm == null)
                throw new ArgumentNullException(nameof(sddlForm));

            return ConvertToSecurityDescriptor(new RawSecurityDescriptor(sddlForm));
        }

        /// <summary>
        /// Converts a <paramref name="descriptor"/> (an ADSI instance) to the binary form.
        /// </summary>
        /// <param name="descriptor">The <see cref="IADsSecurityDescriptor"/> instance to convert.</param>
        /// <returns>The security descriptor in the binary form which calculated using the <paramref name="descriptor"/>.</returns>
        public static byte[] ConvertSecurityDescriptorToBinaryForm(IADsSecurityDescriptor descriptor)
        {
            if (descriptor == null)
                throw new ArgumentNullException(nameof(descriptor));

            // Owner and group stay null when the ADSI strings are null or empty, so the raw
            // descriptor is built without them.
            SecurityIdentifier? owner = null, group = null;

            if (!String.IsNullOrEmpty(descriptor.Owner))
                owner = ConvertStringToSecurityIdentifier(descriptor.Owner);

            if (!String.IsNullOrEmpty(descriptor.Group))
                group = ConvertStringToSecurityIdentifier(descriptor.Group);

            // A null ADSI ACL leaves the matching raw ACL null, so the serialized descriptor has
            // no ACL of that kind.
            RawAcl? discretionaryAcl = null;
            if (descriptor.DiscretionaryAcl != null)
                discretionaryAcl = ConvertAdsAclToRawAcl(descriptor.DiscretionaryAcl as IADsAccessControlList);

            RawAcl? systemAcl = null;
            if (descriptor.SystemAcl != null)
                systemAcl = ConvertAdsAclToRawAcl(descriptor.SystemAcl as IADsAccessControlList);

            // Control flags are passed through numerically. This constructor takes the SACL before
            // the DACL.
            var raw = new RawSecurityDescriptor((ControlFlags)descriptor.Control, owner, group, systemAcl, discretionaryAcl);

            // The buffer is sized to exactly BinaryLength and filled from offset 0, so the array
            // holds nothing but the descriptor.
            var result = new byte[raw.BinaryLength];
            raw.GetBinaryForm(result, 0);
            return result;
        }

        /// <summary>
        /// Converts a <paramref name="sidOrName"/> to an <see cref="SecurityIdentifier"/>.
        /// </summary>
        /// <param name="sidOrName">The SID or name to convert.</param>
        /// <returns>The <see cref="SecurityIdentifier"/> instance which calculated using the <paramref name="sidOrName"/>.</returns>
        /// <exception cref="DirectoryComException">
        /// THe <paramref name="sidOrName"/> could not convert to a <see cref="SecurityIdentifier"/>.
        /// </exception>
        /// <exception cref="ArgumentNullException">The <paramref name="sidOrName"/> is <see langword="null"/> or empty.</exception>
        public static SecurityIdentifier ConvertStringToSecurityIdentifier(string sidOrName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(sidOrName, nameof(sidOrName));

            // A string starting with "S-" in any case is first tried as an SDDL SID. If that parse
            // throws ArgumentException, the string falls through to account-name lookup, so
            // "S-Team" is resolved as a name.
            if (sidOrName.StartsWith("S-", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    return new SecurityIdentifier(sidOrName);
                }
                catch (ArgumentException)
                {
                }
            }

            try
            {
                // Any string that is not a SID is treated as an account name. A name that cannot
                // be mapped becomes a DirectoryComException whose HRESULT comes from
                // ERROR_NONE_MAPPED, with the original exception kept as the inner exception.
                return BaseAccountNameResolver.Instance
                                              .LookupAccountSid(sidOrName)
                                              .SecurityIdentifier;
            }
            catch (IdentityNotMappedException exception)
            {
                throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorCanNotConvertStringToSidTemplate, sidOrName),
                                                ComHresult.FromWin32(ERROR_NONE_MAPPED), exception);
            }
        }

        /// <summary>
        /// Converts a <paramref name="sid"/> to a string.
        /// </summary>
        /// <param name="sid">The <see cref="SecurityIdentifier"/> to convert.</param>
        /// <returns>The string which calculated using the <paramref name="sid"/>.</returns>
        public static string ConvertSecurityIdentifierToString(SecurityIdentifier sid)
        {
            // The SDDL form "S-1-..." is produced, which ConvertStringToSecurityIdentifier accepts
            // through its "S-" branch, so trustees round-trip.
            return sid.ToString();
        }

        private static AdmSecurityDescriptor ConvertToSecurityDescriptor(RawSecurityDescriptor rawDescriptor)
        {
            var result = new AdmSecurityDescriptor();

            // Revision is taken from GenericSecurityDescriptor.Revision rather than read from the
            // parsed descriptor.
            result.Revision = GenericSecurityDescriptor.Revision;
            // The full control flags are copied as well; the four Defaulted booleans below are
            // single bits read from the same value.
            result.Control = (SECURITY_DESCRIPTOR_CONTROL)rawDescriptor.ControlFlags;

            if (rawDescriptor.Owner != null)
                result.Owner = ConvertSecurityIdentifierToString(rawDescriptor.Owner);

            result.OwnerDefaulted = (rawDescriptor.ControlFlags & ControlFlags.OwnerDefaulted) != 0;

            if (rawDescriptor.Group != null)
                result.Group = ConvertSecurityIdentifierToString(rawDescriptor.Group);

            result.GroupDefaulted = (rawDescriptor.ControlFlags & ControlFlags.GroupDefaulted) != 0;

            if (rawDescriptor.DiscretionaryAcl != null)
                result.DiscretionaryAcl = ConvertRawAclToAdsAcl(rawDescriptor.DiscretionaryAcl);

            result.DaclDefaulted = (rawDescriptor.ControlFlags & ControlFlags.DiscretionaryAclDefaulted) != 0;

            if (rawDescriptor.SystemAcl != null)
                result.SystemAcl = ConvertRawAclToAdsAcl(rawDescriptor.SystemAcl);

            result.SaclDefaulted = (rawDescriptor.ControlFlags & ControlFlags.SystemAclDefaulted) != 0;

            return result;
        }

        private static RawAcl ConvertAdsAclToRawAcl(IADsAccessControlList adsAcl)
        {
            // The ACL is created with the ADSI revision and AceCount as its initial capacity.
            var result = new RawAcl((byte)adsAcl.AclRevision, adsAcl.AceCount);
            foreach (IADsAccessControlEntry ace in (IEnumerable)adsAcl)
                result.InsertAce(result.Count, ConvertAdsAceToQualifiedAce(ace));

            return result;
        }

        private static QualifiedAce ConvertAdsAceToQualifiedAce(IADsAccessControlEntry adsAce)
        {
            // The flags go through int and then byte, so only the low 8 bits survive.
            AceFlags aceFlags = (AceFlags)(byte)(int)adsAce.AceFlags;
            AceQualifier qualifier = GetAceQualifierForQualifiedAce(adsAce.AceType);

            int accessMash = (int)adsAce.AccessMask;
            // The trustee is resolved like owner and group, so it can be either a SID string or an
            // account name.
            SecurityIdentifier sid = ConvertStringToSecurityIdentifier(adsAce.Trustee);

            bool callback = GetIsCallbackForQualifiedAce(adsAce.AceType);

            // With no object flags the entry becomes a CommonAce and any ObjectType strings are
            // ignored. In both branches the callback bit comes from the ACE type and the opaque
            // data is null.
            if ((int)adsAce.Flags == 0)
                return new CommonAce(aceFlags, qualifier, accessMash, sid, callback, null);

            Guid objectAceType, inheritedObjectAceType;
            try
            {
                // A GUID is parsed only when its presence flag is set; otherwise Guid.Empty is
                // used. Any parse failure is reported as a DirectoryComException with
                // CO_E_CLASSSTRING.
                objectAceType = (adsAce.Flags & ADS_FLAGTYPE_ENUM.ADS_FLAG_OBJECT_TYPE_PRESENT) != 0 ? new Guid(adsAce.ObjectType) : Guid.Empty;
            }
            catch (Exception exception)
            {
                throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorStringIsNotGuidTemplate, adsAce.ObjectType),
                                                CO_E_CLASSSTRING, exception);
            }

            try
            {
                inheritedObjectAceType = (adsAce.Flags & ADS_FLAGTYPE_ENUM.ADS_FLAG_INHERITED_OBJECT_TYPE_PRESENT) != 0
                                             ? new Guid(adsAce.InheritedObjectType)
                                             : Guid.Empty;
            }
            catch (Exception exception)
            {
                throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorStringIsNotGuidTemplate, adsAce.InheritedObjectType),
                                                CO_E_CLASSSTRING, exception);
            }

            // The ADSI flags are cast numerically to ObjectAceFlags, so their bits pass through
            // unchanged.
            return new ObjectAce(aceFlags, qualifier, accessMash, sid, (ObjectAceFlags)adsAce.Flags, objectAceType, inheritedObjectAceType, callback, null);
        }

        /// <summary>
        /// Callback and object variants map to the same qualifier as their base type. Any type not
        /// listed throws a DirectoryComException with E_ADS_BAD_PARAMETER, which aborts the whole
        /// ACL conversion.
        /// </summary>
        private static AceQualifier GetAceQualifierForQualifiedAce(ADS_ACETYPE_ENUM type)
        {
            switch (type)
            {
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED_CALLBACK:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED_CALLBACK_OBJECT:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED_OBJECT:
                    return AceQualifier.AccessAllowed;
                
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED_CALLBACK:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED_CALLBACK_OBJECT:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED_OBJECT:
                    return AceQualifier.AccessDenied;
                
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_AUDIT:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_AUDIT_CALLBACK:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_AUDIT_CALLBACK_OBJECT:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_AUDIT_OBJECT:
                    return AceQualifier.SystemAudit;

                case ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_ALARM_CALLBACK:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_ALARM_CALLBACK_OBJECT:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_ALARM_OBJECT:
                    return AceQualifier.SystemAlarm;

                default:
                    throw new DirectoryComException(ExceptionHelper.FormatMessage(Strings.ErrorInvalidEnumValueTemplate, type,
                                                                                  typeof(ADS_ACETYPE_ENUM).FullName),
                                                    E_ADS_BAD_PARAMETER);
            }
        }

        /// <summary>
        /// Returns true only for the eight callback variants, which matches the callback argument
        /// that CommonAce and ObjectAce expect.
        /// </summary>
        private static bool GetIsCallbackForQualifiedAce(ADS_ACETYPE_ENUM type)
        {
            switch (type)
            {
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED_CALLBACK:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED_CALLBACK_OBJECT:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED_CALLBACK:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED_CALLBACK_OBJECT:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_AUDIT_CALLBACK:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_AUDIT_CALLBACK_OBJECT:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_ALARM_CALLBACK:
                case ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_ALARM_CALLBACK_OBJECT:
                    return true;
            }

            return false;
        }

        private static AdsAccessControlEntryCollection ConvertRawAclToAdsAcl(RawAcl rawAcl)
        {
            var result = new AdsAccessControlEntryCollection();
            result.AclRevision = rawAcl.Revision;

            var enumerator = rawAcl.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Every entry must be a QualifiedAce; the cast throws for any other ACE kind.
                var qualifiedAce = (QualifiedAce)enumerator.Current;
                result.AddAce(ConvertQualifiedAceToAdsAce(qualifiedAce));
            }

            return result;
        }

        private static AdsAccessControlEntry ConvertQualifiedAceToAdsAce(QualifiedAce qualifiedAce)
        {
            var result = new AdsAccessControlEntry();

            // Mask, flags and type are copied as numeric casts, so the ADSI enums receive the raw
            // values unchanged.
            result.AccessMask = (ADS_RIGHTS_ENUM)qualifiedAce.AccessMask;
            result.AceFlags = (ADS_ACEFLAG_ENUM)qualifiedAce.AceFlags;
            result.AceType = (ADS_ACETYPE_ENUM)qualifiedAce.AceType;
            result.Trustee = ConvertSecurityIdentifierToString(qualifiedAce.SecurityIdentifier);

            // Only object ACEs carry Flags and GUID strings. The GUIDs are written in "B" format,
            // for example "{00000000-0000-0000-0000-000000000000}", which new Guid(string) reads
            // back in ConvertAdsAceToQualifiedAce.
            if (qualifiedAce is ObjectAce objectAce)
            {
                result.Flags = (ADS_FLAGTYPE_ENUM)objectAce.ObjectAceFlags;

                if ((objectAce.ObjectAceFlags & ObjectAceFlags.ObjectAceTypePresent) != 0)
                    result.ObjectType = objectAce.ObjectAceType.ToString("B", System.Globalization.CultureInfo.InvariantCulture);

                if ((objectAce.ObjectAceFlags & ObjectAceFlags.InheritedObjectAceTypePresent) != 0)
                    result.InheritedObjectType = objectAce.InheritedObjectAceType.ToString("B", System.Globalization.CultureInfo.InvariantCulture);
            }

            return result;
        }
    }
}
