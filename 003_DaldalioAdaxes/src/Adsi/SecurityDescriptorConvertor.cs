/*
 * Converts security descriptors in both directions between the .NET RawSecurityDescriptor form
 * (binary or SDDL) and the ADSI-style descriptor, ACL and ACE objects. Inbound,
 * ConvertToSecurityDescriptor copies the control flags, writes owner and group as SID strings, and
 * rebuilds each ACL ACE by ACE through ConvertRawAclToAdsAcl and ConvertQualifiedAceToAdsAce.
 * Outbound, trustee strings are resolved to SIDs, and each ACE becomes a CommonAce or an ObjectAce
 * depending on its Flags. The result is then serialized to bytes. Conversion errors surface as
 * DirectoryComException carrying a COM HRESULT.
 */
using System;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	internal static class SecurityDescriptorConvertor
	{
		private const int HresultInvalidClassString = unchecked((int)0x800401F3);
		
		private const int HresultAdsBadParameter = unchecked((int)0x80005008);
		
		public static AdmSecurityDescriptor ConvertBinaryFormToSecurityDescriptor(byte[] source)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			
			// Parsing starts at offset 0; a malformed buffer throws from the framework parser
			// before any conversion.
			var rawDescriptor = new RawSecurityDescriptor(source, 0);
			
			return ConvertToSecurityDescriptor(rawDescriptor);
		}
		
		public static AdmSecurityDescriptor ConvertSddlFormToSecurityDescriptor(string sddlForm)
		{
			if (sddlForm == null)
				throw new ArgumentNullException("sddlForm");
			
			var rawDescriptor = new RawSecurityDescriptor(sddlForm);
			
			return ConvertToSecurityDescriptor(rawDescriptor);
		}
		
		public static byte[] ConvertSecurityDescriptorToBinaryForm(IADsSecurityDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");
			
			SecurityIdentifier owner = null;
			// An empty owner string is treated like a missing one and gives a null owner.
			if (!string.IsNullOrEmpty(descriptor.Owner))
				owner = ConvertStringToSecurityIdentifier(descriptor.Owner);
			
			SecurityIdentifier group = null;
			if (!string.IsNullOrEmpty(descriptor.Group))
				group = ConvertStringToSecurityIdentifier(descriptor.Group);
			
			RawAcl dacl = null;
			if (descriptor.DiscretionaryAcl != null)
				dacl = ConvertAdsAclToRawAcl(descriptor.DiscretionaryAcl as IADsAccessControlList);
			
			RawAcl sacl = null;
			if (descriptor.SystemAcl != null)
				sacl = ConvertAdsAclToRawAcl(descriptor.SystemAcl as IADsAccessControlList);
			
			// The control word is passed through unchanged. The constructor takes the SACL before
			// the DACL.
			var rawDescriptor = new RawSecurityDescriptor((ControlFlags)descriptor.Control, owner, group, sacl, dacl);
			// The buffer is sized to exactly the descriptor's binary length, so GetBinaryForm
			// fills it completely.
			var binaryDescriptor = new byte[rawDescriptor.BinaryLength];
			rawDescriptor.GetBinaryForm(binaryDescriptor, 0);
			return binaryDescriptor;
		}
		
		public static SecurityIdentifier ConvertStringToSecurityIdentifier(string sidOrName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(sidOrName, "sidOrName");
			
			// A string starting with "S-" is tried as a SID literal first. If it does not parse,
			// as with "S-Team", it falls through to name lookup like any account name.
			if (sidOrName.StartsWith("S-", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					return new SecurityIdentifier(sidOrName);
				}
				catch (ArgumentException) {}
			}
			
			try
			{
				// Resolution goes through the shared resolver instance. An unmapped name is
				// rethrown as DirectoryComException with the original exception kept as the inner
				// one.
				return BaseAccountNameResolver.Instance.LookupAccountSid(sidOrName).SecurityIdentifier;
			}
			catch (IdentityNotMappedException exc)
			{
				throw new DirectoryComException(
					ExceptionHelper.FormatMessage(
						AdsiStrings.ErrorCanNotConvertStringToSidTemplate,
						sidOrName),
					ComHresult.FromWin32(1337),
					exc);
			}
		}
		
		public static string ConvertSecurityIdentifierToString(SecurityIdentifier sid)
		{
			return sid.ToString();
		}

		#region Support methods
		
		private static AdmSecurityDescriptor ConvertToSecurityDescriptor(RawSecurityDescriptor rawDescriptor)
		{
			AdmSecurityDescriptor descriptor = new AdmSecurityDescriptor();
			// Revision comes from the framework constant, not from the parsed input.
			descriptor.Revision                = GenericSecurityDescriptor.Revision;
			// The raw control word is kept, and the four Defaulted booleans below are derived from
			// the same flags.
			descriptor.Control                 = (SECURITY_DESCRIPTOR_CONTROL)rawDescriptor.ControlFlags;
			
			if (rawDescriptor.Owner != null)
				descriptor.Owner               = ConvertSecurityIdentifierToString(rawDescriptor.Owner);
			
			descriptor.OwnerDefaulted          = (rawDescriptor.ControlFlags & ControlFlags.OwnerDefaulted) != 0;
			
			if (rawDescriptor.Group != null)
				descriptor.Group               = ConvertSecurityIdentifierToString(rawDescriptor.Group);
			
			descriptor.GroupDefaulted          = (rawDescriptor.ControlFlags & ControlFlags.GroupDefaulted) != 0;
			
            // A null ACL is left unset on the result, which keeps it distinct from an empty ACL.
            if (rawDescriptor.DiscretionaryAcl != null)
				descriptor.DiscretionaryAcl    = ConvertRawAclToAdsAcl(rawDescriptor.DiscretionaryAcl);
			
			descriptor.DaclDefaulted           = (rawDescriptor.ControlFlags & ControlFlags.DiscretionaryAclDefaulted) != 0;
			
			if (rawDescriptor.SystemAcl != null)
				descriptor.SystemAcl           = ConvertRawAclToAdsAcl(rawDescriptor.SystemAcl);
			
			descriptor.SaclDefaulted           = (rawDescriptor.ControlFlags & ControlFlags.SystemAclDefaulted) != 0;
			
			return descriptor;
		}
		
		private static RawAcl ConvertAdsAclToRawAcl(IADsAccessControlList adsAcl)
		{
			// AceCount is used only as the initial capacity; the revision is narrowed to a byte.
			var rawAcl = new RawAcl((byte)adsAcl.AclRevision, adsAcl.AceCount);
			
			foreach (IADsAccessControlEntry adsAce in adsAcl)
				rawAcl.InsertAce(rawAcl.Count, ConvertAdsAceToQualifiedAce(adsAce));
			
			return rawAcl;
		}

		private static QualifiedAce ConvertAdsAceToQualifiedAce(IADsAccessControlEntry adsAce)
		{
			// Casting through byte keeps only the low eight bits of the flags.
			var aceFlags         = (AceFlags)(byte)adsAce.AceFlags;
			// Throws for an ACE type outside the mapped families before any object-type handling
			// is done.
			var aceType          = GetAceQualifierForQualifiedAce(adsAce.AceType);
			var accessMask       = (int)adsAce.AccessMask;
			var trustee          = ConvertStringToSecurityIdentifier(adsAce.Trustee);
			var isCallback       = GetIsCallbackForQualifiedAce(adsAce.AceType);
			
			// With no object flags, even an object ACE type yields a CommonAce. For example,
			// ACCESS_ALLOWED_OBJECT with Flags 0 becomes a plain AccessAllowed CommonAce, and its
			// GUID strings are ignored.
			if (adsAce.Flags == 0)
				return new CommonAce(aceFlags, aceType, accessMask, trustee, isCallback, null);
			
			Guid objectType;
			
			try
			{
				// The GUID is parsed only when its presence bit is set; otherwise Guid.Empty is
				// used. Any parse failure, including a null string, is reported with the
				// invalid-class-string HRESULT.
				objectType = (adsAce.Flags & ADS_FLAGTYPE_ENUM.ADS_FLAG_OBJECT_TYPE_PRESENT) != 0 ? new Guid(adsAce.ObjectType) : Guid.Empty;
			}
			catch (Exception exc)
			{
				throw new DirectoryComException(
					ExceptionHelper.FormatMessage(
						AdsiStrings.ErrorStringIsNotGuidTemplate,
						adsAce.ObjectType),
					HresultInvalidClassString,
					exc);
			}
			
			Guid inheritedObjectType;
			
			try
			{
				inheritedObjectType = (adsAce.Flags & ADS_FLAGTYPE_ENUM.ADS_FLAG_INHERITED_OBJECT_TYPE_PRESENT) != 0 ? new Guid(adsAce.InheritedObjectType) : Guid.Empty;
			}
			catch (Exception exc)
			{
				throw new DirectoryComException(
					ExceptionHelper.FormatMessage(
						AdsiStrings.ErrorStringIsNotGuidTemplate,
						adsAce.InheritedObjectType),
					HresultInvalidClassString,
					exc);
			}
			
			// The ADSI flag bits are cast straight to ObjectAceFlags, so both presence bits carry
			// over numerically.
			return new ObjectAce(aceFlags, aceType, accessMask, trustee, (ObjectAceFlags)adsAce.Flags, objectType, inheritedObjectType, isCallback, null);
		}
		
		/// <summary>
		/// Folds the plain, callback and object variants of each type onto one qualifier. Any value
		/// not listed throws with the bad-parameter HRESULT.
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
					throw new DirectoryComException(
						ExceptionHelper.FormatMessage(
							Strings.ErrorInvalidEnumValueTemplate,
							type, typeof(ADS_ACETYPE_ENUM).FullName),
						HresultAdsBadParameter);
			}
		}
	
		/// <summary>
		/// Only the callback variants return true. Whether an ACE is an object ACE is decided
		/// separately, from Flags.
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
				
				default:
					return false;
			}
		}
		
		private static AdsAccessControlEntryCollection ConvertRawAclToAdsAcl(RawAcl rawAcl)
		{
			var adsAcl = new AdsAccessControlEntryCollection();
			adsAcl.AclRevision = rawAcl.Revision;
			
			var aceEnum = rawAcl.GetEnumerator();
			while (aceEnum.MoveNext())
			{
				// Each ACE is expected to be a QualifiedAce; any other ACE kind makes this cast
				// throw InvalidCastException.
				var qAce = (QualifiedAce)aceEnum.Current;
				var adsAce = ConvertQualifiedAceToAdsAce(qAce);
				adsAcl.AddAce(adsAce);
			}
			return adsAcl;
		}
		
		private static AdsAccessControlEntry ConvertQualifiedAceToAdsAce(QualifiedAce qualifiedAce)
		{
			var adsAce      = new AdsAccessControlEntry();
			// Mask, flags and type are copied numerically, so callback and object type variants
			// survive the round trip back through GetAceQualifierForQualifiedAce.
			adsAce.AccessMask       = (ADS_RIGHTS_ENUM)qualifiedAce.AccessMask;
			adsAce.AceFlags         = (ADS_ACEFLAG_ENUM)qualifiedAce.AceFlags;
			adsAce.AceType          = (ADS_ACETYPE_ENUM)qualifiedAce.AceType;
			adsAce.Trustee          = ConvertSecurityIdentifierToString(qualifiedAce.SecurityIdentifier);
			
			var objectAce = qualifiedAce as ObjectAce;
			
			if (objectAce != null)
			{
				// Flags and the GUID strings are set only for object ACEs.
				adsAce.Flags = (ADS_FLAGTYPE_ENUM)objectAce.ObjectAceFlags;
				
				if ((objectAce.ObjectAceFlags & ObjectAceFlags.ObjectAceTypePresent) != 0)
					adsAce.ObjectType = objectAce.ObjectAceType.ToString("B", CultureInfo.InvariantCulture);
				
				if ((objectAce.ObjectAceFlags & ObjectAceFlags.InheritedObjectAceTypePresent) != 0)
					adsAce.InheritedObjectType = objectAce.InheritedObjectAceType.ToString("B", CultureInfo.InvariantCulture);
			}
			
			return adsAce;
		}
		
		#endregion
	}
}
