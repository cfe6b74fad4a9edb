namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Tags of the well-known Active Directory attribute syntaxes. The values from
	/// DistinguishedName through SecurityIdentifier run 1, 2, 3… in the order of the well-known
	/// syntax table of <see cref="NtdsAttributeSyntax"/> (NtdsAttributeSyntax.Acquire relies on it).
	/// </summary>
	public enum NtdsSyntax
	{
		DistinguishedName = 1,              // 2.5.5.1
		ObjectIdentifier = 2,               // 2.5.5.2
		CaseExactString = 3,                // 2.5.5.3
		CaseIgnoreString = 4,               // 2.5.5.4
		PrintableString = 5,                // 2.5.5.5
		IA5String = 6,                      // 2.5.5.5
		NumericString = 7,                  // 2.5.5.6
		DistinguishedNameWithBinary = 8,    // 2.5.5.7
		ORName = 9,                         // 2.5.5.7
		Boolean = 10,                       // 2.5.5.8
		Integer = 11,                       // 2.5.5.9
		Enumeration = 12,                   // 2.5.5.9
		OctetString = 13,                   // 2.5.5.10
		ReplicaLink = 14,                   // 2.5.5.10
		UniversalCoordinatedTime = 15,      // 2.5.5.11
		GeneralizedTime = 16,               // 2.5.5.11
		DirectoryString = 17,               // 2.5.5.12
		PresentationAddress = 18,           // 2.5.5.13
		AccessPointDistinguishedName = 19,  // 2.5.5.14
		DistinguishedNameWithString = 20,   // 2.5.5.14
		SecurityDescriptor = 21,            // 2.5.5.15
		LargeInteger = 22,                  // 2.5.5.16
		SecurityIdentifier = 23,            // 2.5.5.17

		/// <summary>
		/// A syntax that is none of the well-known ones; outside the range Acquire accepts.
		/// </summary>
		Custom = 24,
	}
}
