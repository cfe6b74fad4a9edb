/*
 * Maps attribute syntaxes to the short names used in the XML files and back again. Standard
 * syntaxes go through a fixed switch. Custom syntaxes are written as the OID and the Xom syntax
 * number joined by colons, followed by the Xom object class when one is set. The constants can't
 * change without breaking files already written in that format.
 */
namespace Daldalio.Adaxes.Directory.ServerInfo
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Linq;

	using Daldalio.Adaxes.Adsi.Resources;
	using Daldalio.Adaxes.Utils;
	using Resources = Adsi.Resources.Strings;

	/// <summary>
	/// Do not change the values here, as they are used to compose xml files
	/// that have to use certain format
	/// </summary>
	internal static class AdsiSyntaxDisplayName
	{
		public const string DistinguishedName = "DN";
		public const string ObjectIdentifier = "OID";
		public const string CaseExactString = "CaseExactString";
		public const string CaseIgnoreString = "CaseIgnoreString";
		public const string PrintableString = "PrintableString";
		public const string IA5String = "IA5String";
		public const string NumericString = "NumericString";
		public const string DistinguishedNameWithBinary = "DNWithBinary";
		public const string ORName = "ORName";
		public const string Boolean = "Boolean";
		public const string Integer = "INTEGER";
		/// <summary>
		/// Shares the "INTEGER" text with Integer, so writing is one-way: reading "INTEGER" back
		/// yields NtdsSyntax.Integer.
		/// </summary>
		public const string Enumeration = "INTEGER";
		public const string OctetString = "OctetString";
		/// <summary>
		/// ReplicaLink, AccessPointDistinguishedName and SecurityIdentifier share "OctetString"
		/// with OctetString, so reading this name back always yields NtdsSyntax.OctetString.
		/// </summary>
		public const string ReplicaLink = "OctetString";
		public const string UniversalCoordinatedTime = "UTCTime";
		public const string GeneralizedTime = "GeneralizedTime";
		public const string DirectoryString = "DirectoryString";
		public const string PresentationAddress = "PresentationAddress";
		public const string AccessPointDistinguishedName = "OctetString";
		public const string DistinguishedNameWithString = "DNWithString";
		public const string SecurityDescriptor = "ObjectSecurityDescriptor";
		public const string LargeInteger = "INTEGER8";
		public const string SecurityIdentifier = "OctetString";

		/// <summary>
		/// Throws ArgumentNullException on null. For a Custom syntax it returns something like
		/// "oid:127" or "oid:127:class", with the number formatted in the invariant culture. All
		/// other syntaxes use the switch overload.
		/// </summary>
		public static string ToString(NtdsAttributeSyntax syntax)
		{
			if (syntax == null)
			{
				throw new ArgumentNullException("syntax");
			}

			NtdsSyntax ntdsSyntax = syntax.NtdsSyntax;
			if (ntdsSyntax == NtdsSyntax.Custom)
			{
				string xomObjectClass = syntax.XomObjectClass;

				// The Xom object class part is added only when present, so custom strings have
				// either two or three colon-separated parts.
				if (xomObjectClass == null)
				{
					return string.Join(":", new string[]
					{
						syntax.ObjectIdentifier,
						syntax.XomSyntax.ToString(CultureInfo.InvariantCulture)
					});
				}

				return string.Join(":", new string[]
				{
					syntax.ObjectIdentifier,
					syntax.XomSyntax.ToString(CultureInfo.InvariantCulture),
					xomObjectClass
				});
			}
			else
			{
				return ToString(ntdsSyntax);
			}
		}


		/// <summary>
		/// Every named NtdsSyntax member except Custom has a case; Custom and undefined values
		/// throw ArgumentOutOfRangeException.
		/// </summary>
		public static string ToString(NtdsSyntax ntdsSyntax)
		{
			switch (ntdsSyntax)
			{
				case NtdsSyntax.DistinguishedName:
					return DistinguishedName;
				case NtdsSyntax.ObjectIdentifier:
					return ObjectIdentifier;
				case NtdsSyntax.CaseExactString:
					return CaseExactString;
				case NtdsSyntax.CaseIgnoreString:
					return CaseIgnoreString;
				case NtdsSyntax.PrintableString:
					return PrintableString;
				case NtdsSyntax.IA5String:
					return IA5String;
				case NtdsSyntax.NumericString:
					return NumericString;
				case NtdsSyntax.DistinguishedNameWithBinary:
					return DistinguishedNameWithBinary;
				case NtdsSyntax.ORName:
					return ORName;
				case NtdsSyntax.Boolean:
					return Boolean;
				case NtdsSyntax.Integer:
					return Integer;
				case NtdsSyntax.Enumeration:
					return Enumeration;
				case NtdsSyntax.OctetString:
					return OctetString;
				case NtdsSyntax.ReplicaLink:
					return ReplicaLink;
				case NtdsSyntax.UniversalCoordinatedTime:
					return UniversalCoordinatedTime;
				case NtdsSyntax.GeneralizedTime:
					return GeneralizedTime;
				case NtdsSyntax.DirectoryString:
					return DirectoryString;
				case NtdsSyntax.PresentationAddress:
					return PresentationAddress;
				case NtdsSyntax.AccessPointDistinguishedName:
					return AccessPointDistinguishedName;
				case NtdsSyntax.DistinguishedNameWithString:
					return DistinguishedNameWithString;
				case NtdsSyntax.SecurityDescriptor:
					return SecurityDescriptor;
				case NtdsSyntax.LargeInteger:
					return LargeInteger;
				case NtdsSyntax.SecurityIdentifier:
					return SecurityIdentifier;
				default:
					throw new ArgumentOutOfRangeException("ntdsSyntax");
			}
		}

		/// <summary>
		/// Matches the name case-sensitively against the constants and returns the shared syntax
		/// instance from NtdsAttributeSyntax.Acquire. Custom colon-joined strings and names such as
		/// "integer" in another letter case fall to the default and throw ArgumentException.
		/// </summary>
		public static NtdsAttributeSyntax ToNtdsAttributeSyntax(string syntaxName)
		{
			if (syntaxName == null)
			{
				throw new ArgumentNullException("syntaxName");
			}

			NtdsSyntax ntdsSyntax = NtdsSyntax.Custom;

			switch (syntaxName)
			{
				case DistinguishedName: ntdsSyntax = NtdsSyntax.DistinguishedName; break;
				case ObjectIdentifier: ntdsSyntax = NtdsSyntax.ObjectIdentifier; break;
				case CaseExactString: ntdsSyntax = NtdsSyntax.CaseExactString; break;
				case CaseIgnoreString: ntdsSyntax = NtdsSyntax.CaseIgnoreString; break;
				case PrintableString: ntdsSyntax = NtdsSyntax.PrintableString; break;
				case IA5String: ntdsSyntax = NtdsSyntax.IA5String; break;
				case NumericString: ntdsSyntax = NtdsSyntax.NumericString; break;
				case DistinguishedNameWithBinary: ntdsSyntax = NtdsSyntax.DistinguishedNameWithBinary; break;
				case ORName: ntdsSyntax = NtdsSyntax.ORName; break;
				case Boolean: ntdsSyntax = NtdsSyntax.Boolean; break;
				// This single case also covers the Enumeration constant, because both constants
				// hold "INTEGER".
				case Integer: ntdsSyntax = NtdsSyntax.Integer; break;
				// This case also covers every other constant whose value is "OctetString".
				case OctetString: ntdsSyntax = NtdsSyntax.OctetString; break;
				case UniversalCoordinatedTime: ntdsSyntax = NtdsSyntax.UniversalCoordinatedTime; break;
				case GeneralizedTime: ntdsSyntax = NtdsSyntax.GeneralizedTime; break;
				case DirectoryString: ntdsSyntax = NtdsSyntax.DirectoryString; break;
				case PresentationAddress: ntdsSyntax = NtdsSyntax.PresentationAddress; break;
				case DistinguishedNameWithString: ntdsSyntax = NtdsSyntax.DistinguishedNameWithString; break;
				case SecurityDescriptor: ntdsSyntax = NtdsSyntax.SecurityDescriptor; break;
				case LargeInteger: ntdsSyntax = NtdsSyntax.LargeInteger; break;
				default: throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ServerInfoStrings.ErrorSyntaxAliasIsUnknownTemplate, syntaxName));
			}

			return NtdsAttributeSyntax.Acquire(ntdsSyntax);
		}
	}
}
