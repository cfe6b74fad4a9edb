namespace Daldalio.Adaxes.Ldap
{
    /// <summary>
    /// OIDs of LDAP matching rules for use in extensible match filters, for example
    /// (attr:1.2.840.113556.1.4.803:=2). The 2.5.13.x rules are the X.500 standard rules. The
    /// 1.2.840.113556 rules are Active Directory extensions. InChain follows linked attributes such
    /// as member transitively. BitAnd and BitOR test flag attributes such as userAccountControl.
    /// The name of each constant describes the rule it names.
    /// </summary>
    public static class MatchingRuleOids
    {
        // Bit string
        public const string BitString = 					"2.5.13.16";

        // Boolean
        public const string Boolean = 					"2.5.13.13";

        // Case-exact string; character insignificant space compression, and case sensitive
        public const string CaseExactIA5 = 					"1.3.6.1.4.1.1466.109.114.1";

        // Case-exact string; character insignificant space compression
        public const string CaseExact = 					"2.5.13.5";

        // Ordered case-exact string; character insignificant space compression
        public const string CaseExactOrdering = 					"2.5.13.6";

        // Case-exact string; character insignificant space compression
        public const string CaseExactSubstrings = 					"2.5.13.7";

        // Case-ignore string; character insignificant space compression
        public const string CaseIgnoreIA5 = 					"1.3.6.1.4.1.1466.109.114.2";

        // Case-ignore string; character insignificant space compression and substring match
        public const string CaseIgnoreIA5Substrings = 					"1.3.6.1.4.1.1466.109.114.3";

        // Ordered list of case-ignore strings; character insignificant space compression
        public const string CaseIgnoreList = 					"2.5.13.11";

        // Ordered list of case-ignore strings; character insignificant space compression and substring match
        public const string CaseIgnoreListSubstrings = 					"2.5.13.12";

        // Case-ignore string; character insignificant space compression
        public const string CaseIgnore = 					"2.5.13.2";

        // Ordered case-ignore string; character insignificant space compression
        public const string CaseIgnoreOrdering = 					"2.5.13.3";

        // Case-ignore string; character insignificant space compression and substring match
        public const string CaseIgnoreSubstrings = 					"2.5.13.4";

        // First component of the Directory String syntax; used for extended matching, enabling RDNs to be used as assertion values, with matching rules appropriate for their attribute type
        public const string DirectoryStringFirstComponent = 					"2.5.13.31";

        // Distinguished name
        public const string DistinguishedName = 					"2.5.13.1";

        // Greater or equal comparison for time values in ISO 8601 format
        public const string GeneralizedTime = 					"2.5.13.27";

        // Ordered time values in ISO 8601 format
        public const string GeneralizedTimeOrdering = 					"2.5.13.28";

        // First component of the integer syntax; used for extended matching, enabling RDNs to be used as assertion values, with matching rules appropriate for their attribute type
        public const string IntegerFirstComponent = 					"2.5.13.29";

        // Integer
        public const string Integer = 					"2.5.13.14";

        // Ordered integer
        public const string IntegerOrdering = 					"2.5.13.15";

        // Compares values in an ordered list of keyword values
        public const string Keyword = 					"2.5.13.33";

        // Numeric string
        public const string NumericString = 					"2.5.13.8";

        // Ordered numeric string
        public const string NumericStringOrdering = 					"2.5.13.9";

        // Numeric string substring
        public const string NumericStringSubstrings = 					"2.5.13.10";

        // First component of the Object Identifier syntax; used for extended matching, enabling RDNs to be used as assertion values, with matching rules appropriate for their attribute type
        public const string ObjectIdentifierFirstComponent = 					"2.5.13.30";

        // Object Identifier
        public const string ObjectIdentifier = 					"2.5.13.0";

        // Octet string
        public const string OctetString = 					"2.5.13.17";

        // Ordered octet string
        public const string OctetStringOrdering = 					"2.5.13.18";

        // TelephoneNumber
        public const string TelephoneNumber = 					"2.5.13.20";

        // TelephoneNumber substring
        public const string TelephoneNumberSubstrings = 					"2.5.13.21";

        // Name or name with optional UID
        public const string UniqueMember = 					"2.5.13.23";

        // Match if the assertion value appears as a word in the target of the test
        public const string Word = 					"2.5.13.32";

        // Integer Bit AND (1) ANDs together the bits in the assertion value with the bits in the attribute value and returns TRUE if the result is non-zero.
        public const string IntegerBitAnd = 					"1.2.840.113556.1.4.803";

        // Integer Bit OR (2) ORs together the bits in the assertion value with the bits in the attribute value and returns TRUE if the result is non-zero.
        public const string IntegerBitOR = 					"1.2.840.113556.1.4.804";

        // Transitive evaluation along the chain of linked objects.
        public const string InChain = 					"1.2.840.113556.1.4.1941";

        // DN with data
        public const string DNWithData = 					"1.2.840.113556.1.4.2253";

        // Searches for an exact match against a certificate attribute.
        public const string CertificateExact = 					"2.5.13.34";

        // Searches that the assertion is contained in the certificate attribute.
        public const string Certificate = 					"2.5.13.35";

        // Searches for an exact match against a certificate-pair attribute.
        public const string CertificatePairExact = 					"2.5.13.36";

        // Searches that the assertion is contained in the certificate-pair attribute.
        public const string CertificatePair = 					"2.5.13.37";

        // Searches for an exact match against a certificate-list attribute.
        public const string CertificateListExact = 					"2.5.13.38";

        // Searches that the assertion is contained in the certificate-list attribute.
        public const string CertificateList = 					"2.5.13.39";

        // Searches for an exact match against an algorithm identifier attribute.
        public const string AlgorithmIdentifier = 					"2.5.13.40";
    }
}
