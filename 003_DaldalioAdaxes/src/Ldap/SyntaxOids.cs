using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Ldap
{
	/// <summary>
	/// List of syntax OIDs exposed by directory servers.
	/// </summary>
	public static class SyntaxOids
	{
		/// <summary>Syntax OID for Access Control Item.</summary>
		public const string AciItem = "1.3.6.1.4.1.1466.115.121.1.1";
		/// <summary>Syntax OID for Access Point.</summary>
		public const string AccessPoint = "1.3.6.1.4.1.1466.115.121.1.2";
		/// <summary>Syntax OID for Attribute Type Description.</summary>
		public const string AttributeTypeDescription = "1.3.6.1.4.1.1466.115.121.1.3";
		/// <summary>Audio syntax OID.</summary>
		public const string Audio = "1.3.6.1.4.1.1466.115.121.1.4";
		/// <summary>Binary syntax OID.</summary>
		public const string Binary = "1.3.6.1.4.1.1466.115.121.1.5";
		/// <summary>Bit String syntax OID for ASN.1.</summary>
		public const string BitString = "1.3.6.1.4.1.1466.115.121.1.6";
		/// <summary>Boolean syntax OID for ASN.1.</summary>
		public const string Boolean = "1.3.6.1.4.1.1466.115.121.1.7";
		/// <summary>Certificate (PKI) syntax OID.</summary>
		public const string Certificate = "1.3.6.1.4.1.1466.115.121.1.8";
		/// <summary>Certificate List (PKI) syntax OID.</summary>
		public const string CertificateList = "1.3.6.1.4.1.1466.115.121.1.9";
		/// <summary>Certificate Pair (PKI) syntax OID.</summary>
		public const string CertificatePair = "1.3.6.1.4.1.1466.115.121.1.10";
		/// <summary>Country String syntax OID.</summary>
		public const string CountryString = "1.3.6.1.4.1.1466.115.121.1.11";
		/// <summary>Distinguished Name (DN) syntax OID.</summary>
		public const string DistinguishedName = "1.3.6.1.4.1.1466.115.121.1.12";
		/// <summary>Data Quality syntax OID.</summary>
		public const string DataQuality = "1.3.6.1.4.1.1466.115.121.1.13";
		/// <summary>Delivery Method syntax OID.</summary>
		public const string DeliveryMethod = "1.3.6.1.4.1.1466.115.121.1.14";
		/// <summary>Directory String syntax OID.</summary>
		public const string DirectoryString = "1.3.6.1.4.1.1466.115.121.1.15";
		/// <summary>DIT Content Rule Description syntax OID.</summary>
		public const string DitContentRuleDescription = "1.3.6.1.4.1.1466.115.121.1.16";
		/// <summary>DIT Structure Rule Description syntax OID.</summary>
		public const string DitStructureRuleDescription = "1.3.6.1.4.1.1466.115.121.1.17";
		/// <summary>DL Submit Permission syntax OID.</summary>
		public const string DLSubmitPermission = "1.3.6.1.4.1.1466.115.121.1.18";
		/// <summary>DSA Quality syntax OID.</summary>
		public const string DsaQualitySyntax = "1.3.6.1.4.1.1466.115.121.1.19";
		/// <summary>DSE Type syntax OID.</summary>
		public const string DseType = "1.3.6.1.4.1.1466.115.121.1.20";
		/// <summary>Enhanced Guide syntax OID.</summary>
		public const string EnhancedGuide = "1.3.6.1.4.1.1466.115.121.1.21";
		/// <summary>Telephone number for facsimile.</summary>
		public const string FacsimileTelephoneNumber = "1.3.6.1.4.1.1466.115.121.1.22";
		/// <summary>Fax syntax OID.</summary>
		public const string Fax = "1.3.6.1.4.1.1466.115.121.1.23";
		/// <summary>Generalized Time syntax OID.</summary>
		public const string GeneralizedTime = "1.3.6.1.4.1.1466.115.121.1.24";
		/// <summary>Guide syntax OID.</summary>
		public const string Guide = "1.3.6.1.4.1.1466.115.121.1.25";
		/// <summary>IA5 String syntax OID.</summary>
		public const string IA5String = "1.3.6.1.4.1.1466.115.121.1.26";
		/// <summary>Integer syntax OID.</summary>
		public const string Integer = "1.3.6.1.4.1.1466.115.121.1.27";
		/// <summary>JPEG (image) syntax OID.</summary>
		public const string Jpeg = "1.3.6.1.4.1.1466.115.121.1.28";
		/// <summary>Master And Shadow Access Points syntax OID.</summary>
		public const string MasterAndShadowAccessPoints = "1.3.6.1.4.1.1466.115.121.1.29";
		/// <summary>Matching Rule Description syntax OID.</summary>
		public const string MatchingRuleDescription = "1.3.6.1.4.1.1466.115.121.1.30";
		/// <summary>Matching Rule Use Description syntax OID.</summary>
		public const string MatchingRuleUseDescription = "1.3.6.1.4.1.1466.115.121.1.31";
		/// <summary>Mail Preference syntax OID.</summary>
		public const string MailPreference = "1.3.6.1.4.1.1466.115.121.1.32";
		/// <summary>MHS Or Address syntax OID.</summary>
		public const string MhsORAddress = "1.3.6.1.4.1.1466.115.121.1.33";
		/// <summary>Name And Optional UID syntax OID.</summary>
		public const string NameAndOptionalUid = "1.3.6.1.4.1.1466.115.121.1.34";
		/// <summary>Name Form Description syntax OID.</summary>
		public const string NameFormDescription = "1.3.6.1.4.1.1466.115.121.1.35";
		/// <summary>Numeric String syntax OID.</summary>
		public const string NumericString = "1.3.6.1.4.1.1466.115.121.1.36";
		/// <summary>Object Class Description syntax OID.</summary>
		public const string ObjectClassDescription = "1.3.6.1.4.1.1466.115.121.1.37";
		/// <summary>Object Identifier syntax OID.</summary>
		public const string ObjectIdentifier = "1.3.6.1.4.1.1466.115.121.1.38";
		/// <summary>Other Mailbox syntax OID.</summary>
		public const string OtherMailbox = "1.3.6.1.4.1.1466.115.121.1.39";
		/// <summary>Octet String syntax OID.</summary>
		public const string OctetString = "1.3.6.1.4.1.1466.115.121.1.40";
		/// <summary>Postal Address syntax OID.</summary>
		public const string PostalAddress = "1.3.6.1.4.1.1466.115.121.1.41";
		/// <summary>Protocol Information syntax OID.</summary>
		public const string ProtocolInformation = "1.3.6.1.4.1.1466.115.121.1.42";
		/// <summary>Presentation Address syntax OID.</summary>
		public const string PresentationAddress = "1.3.6.1.4.1.1466.115.121.1.43";
		/// <summary>Printable String syntax OID.</summary>
		public const string PrintableString = "1.3.6.1.4.1.1466.115.121.1.44";
		/// <summary>Subtree Specification syntax OID.</summary>
		public const string SubtreeSpecification = "1.3.6.1.4.1.1466.115.121.1.45";
		/// <summary>Supplier Information syntax OID.</summary>
		public const string SupplierInformation = "1.3.6.1.4.1.1466.115.121.1.46";
		/// <summary>Supplier Or Consumer syntax OID.</summary>
		public const string SupplierORConsumer = "1.3.6.1.4.1.1466.115.121.1.47";
		/// <summary>Supplier And Consumer syntax OID.</summary>
		public const string SupplierAndConsumer = "1.3.6.1.4.1.1466.115.121.1.48";
		/// <summary>Supported Algorithm syntax OID.</summary>
		public const string SupportedAlgorithm = "1.3.6.1.4.1.1466.115.121.1.49";
		/// <summary>Telephone Number syntax OID.</summary>
		public const string TelephoneNumber = "1.3.6.1.4.1.1466.115.121.1.50";
		/// <summary>Teletex Terminal Identifier syntax OID.</summary>
		public const string TeletexTerminalIdentifier = "1.3.6.1.4.1.1466.115.121.1.51";
		/// <summary>Telex Number syntax OID.</summary>
		public const string TelexNumber = "1.3.6.1.4.1.1466.115.121.1.52";
		/// <summary>UTC Time syntax OID.</summary>
		public const string UtcTime = "1.3.6.1.4.1.1466.115.121.1.53";
		/// <summary>LDAP Syntax Description syntax OID.</summary>
		public const string LdapSyntaxDescription = "1.3.6.1.4.1.1466.115.121.1.54";
		/// <summary>Modify Rights syntax OID.</summary>
		public const string ModifyRights = "1.3.6.1.4.1.1466.115.121.1.55";
		/// <summary>LDAP Schema Definition syntax OID.</summary>
		public const string LdapSchemaDefinition = "1.3.6.1.4.1.1466.115.121.1.56";
		/// <summary>LDAP Schema Description syntax OID.</summary>
		public const string LdapSchemaDescription = "1.3.6.1.4.1.1466.115.121.1.57";
		/// <summary>Substring Assertion syntax OID.</summary>
		public const string SubstringAssertion = "1.3.6.1.4.1.1466.115.121.1.58";

		/// <summary>Syntax OID for Nis Netgroup Triple.</summary>
		public const string NisNetgroupTriple = "1.3.6.1.1.1.0.0";
		/// <summary>Syntax OID for Boot Parameter.</summary>
		public const string BootParameter = "1.3.6.1.1.1.0.1";

		/// <summary>Syntax OID for DN syntax with binary property.</summary>
		public const string DNWithBinary = "1.2.840.113556.1.4.903";
		/// <summary>Syntax OID for DN syntax with string property.</summary>
		public const string DNWithString = "1.2.840.113556.1.4.904";
		/// <summary>Syntax OID for Case Insensitive String.</summary>
		public const string CaseIgnoreString = "1.2.840.113556.1.4.905";
		/// <summary>Syntax OID for Large Integer.</summary>
		public const string LargeInteger = "1.2.840.113556.1.4.906";
		/// <summary>Syntax OID for Security Descriptor.</summary>
		public const string SecurityDescriptor = "1.2.840.113556.1.4.907";
		/// <summary>Syntax OID for Case Sensitive String.</summary>
		public const string CaseSensitiveString = "1.2.840.113556.1.4.1362";
		/// <summary>Syntax OID for OR Name.</summary>
		public const string ORName = "1.2.840.113556.1.4.1221";

		// X.509 certificate matching rules (see http://msdn.microsoft.com/en-us/library/cc223371.aspx)
		// RFC 3698 clarifies that default syntax must be used for assertion values for these rules, but missing AD registrations for these matching rules don't mention this
		/// <summary>Syntax OID for Certificate Exact Assertion - see RFC 3698.</summary>
		public const string CertificateExactAssertion = "1.3.6.1.1.15.1";
		/// <summary>Syntax OID for Certificate Assertion - see RFC 3698.</summary>
		public const string CertificateAssertion = "1.3.6.1.1.15.2";
		/// <summary>Syntax OID for Certificate Pair Exact Assertion - see RFC 3698.</summary>
		public const string CertificatePairExactAssertion = "1.3.6.1.1.15.3";
		/// <summary>Syntax OID for Certificate Pair Assertion - see RFC 3698.</summary>
		public const string CertificatePairAssertion = "1.3.6.1.1.15.4";
		/// <summary>Syntax OID for Certificate List Exact Assertion - see RFC 3698.</summary>
		public const string CertificateListExactAssertion = "1.3.6.1.1.15.5";
		/// <summary>Syntax OID for Certificate List Assertion - see RFC 3698.</summary>
		public const string CertificateListAssertion = "1.3.6.1.1.15.6";
		/// <summary>Syntax OID for Algorithm Identifier - see RFC 3698.</summary>
		public const string AlgorithmIdentifier = "1.3.6.1.1.15.7";
	}

}
