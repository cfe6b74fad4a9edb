/*
 * Translates between the directory's internal SyntaxType values and the short syntax names used by
 * the ADSI schema objects. ToString collapses many specialised types onto a few names, falling
 * back first to the base syntax and then to the enum name. ToAttributeSyntax parses a name back to
 * a type. The two are not inverses: several names are only accepted as input, and a round trip
 * keeps only the broad type, as when Sid becomes OctetString and then Binary.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal static class AdmSchemaSyntaxDisplayName
{
	public const string DistinguishedName = "DN";

	/// <summary>
	/// OID, PresentationAddress, DirectoryString, ORName, IA5String and UTCTime are only accepted
	/// by ToAttributeSyntax; ToString never returns them.
	/// </summary>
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
	/// Enumeration shares its value with Integer, so only one of the two can appear as a case label
	/// in ToAttributeSyntax, and INTEGER always parses to Int32.
	/// </summary>
	public const string Enumeration = "INTEGER";

	public const string OctetString = "OctetString";

	/// <summary>
	/// ReplicaLink, AccessPointDistinguishedName and SecurityIdentifier all equal OctetString, so
	/// every one of them parses to Binary.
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
	/// Public entry that starts the fallback chain with returnUnknownAsEnum false, so an unlisted
	/// type first gets the name of its base syntax. For example, Int32PeriodDaysAsDays gives
	/// INTEGER directly from its own case.
	/// </summary>
	public static string ToString(global::Daldalio.Adaxes.Directory.Schema.SyntaxType syntax)
	{
		return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.ToString(syntax, false);
	}

	/// <summary>
	/// String case labels compare exactly and are case-sensitive, so a name cased differently, such
	/// as dn, misses them and goes to the default branch.
	/// </summary>
	public static global::Daldalio.Adaxes.Directory.Schema.SyntaxType ToAttributeSyntax(string syntaxName)
	{
		switch (syntaxName)
		{
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.DistinguishedName:
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DN;
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.ObjectIdentifier:
		// The OID name, CaseIgnoreString, DirectoryString and PresentationAddress all collapse to
		// the general String type rather than CaseExactString.
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.CaseIgnoreString:
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.DirectoryString:
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.PresentationAddress:
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.String;
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.CaseExactString:
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.CaseExactString;
		// IA5String is folded into PrintableString, which ToString writes back as PrintableString.
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.PrintableString:
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.IA5String:
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.PrintableString;
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.NumericString:
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.NumericString;
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.DistinguishedNameWithBinary:
		// ORName is read as DNWithBinary, and ToString writes DNWithBinary back as DNWithBinary,
		// never as ORName.
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.ORName:
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DNWithBinary;
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.Boolean:
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Boolean;
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.Integer:
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Int32;
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.OctetString:
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Binary;
		// Both time names parse to DateTime, and ToString writes DateTime back as GeneralizedTime,
		// so a UTCTime input does not survive a round trip.
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.GeneralizedTime:
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.UniversalCoordinatedTime:
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DateTime;
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.DistinguishedNameWithString:
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DNWithString;
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.SecurityDescriptor:
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.SecurityDescriptor;
		case global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.LargeInteger:
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Int64;
		// Names outside the table are tried as SyntaxType member names, so an exact name such as
		// Int64QuantifiedSize yields that type. Enum.TryParse also accepts numeric strings. A null
		// or unmatched name yields Unknown.
		default:
			global::Daldalio.Adaxes.Directory.Schema.SyntaxType syntax;
			if (global::System.Enum.TryParse<global::Daldalio.Adaxes.Directory.Schema.SyntaxType>(syntaxName, out syntax))
			{
				return syntax;
			}
			return global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Unknown;
		}
	}

	/// <summary>
	/// Maps a type to its display name. The returnUnknownAsEnum flag limits the fallback to a
	/// single step, so the recursion never goes deeper than one extra call.
	/// </summary>
	private static string ToString(global::Daldalio.Adaxes.Directory.Schema.SyntaxType syntax,  bool returnUnknownAsEnum)
	{
		switch (syntax)
		{
		// Every distinguished-name variant shares the DN name, so the reverse mapping returns
		// plain DN for any of them.
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DN:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.SystemDN:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DistinguishedName:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.MailboxDatabaseDN:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.DistinguishedName;
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.CaseExactString:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.CaseExactString;
		// Specialised string types such as passwords or membership rules are reported as
		// CaseIgnoreString, which parses back to String.
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.String:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.UserParameters:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.StringPassword:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.MembershipRules:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.RecurrencePattern:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.LogonWorkstations:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.CaseIgnoreString;
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.PrintableString:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.PrintableString;
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.NumericString:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.NumericString;
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DNWithBinary:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.DistinguishedNameWithBinary;
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Boolean:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.Boolean;
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Int32:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Int32QuantifiedSize:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Int32PeriodSecondsAsDays:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Int32PeriodDaysAsDays:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.Integer;
		// Flag-valued and enumeration-valued types are reported as INTEGER, the same as plain
		// Int32 and its size and period variants.
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.UserAccountControl:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.GroupType:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.ExchangeRecipientDisplayType:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.AzureADGroupType:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.GroupVisibility:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.InstanceType:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.MachineRole:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.SystemFlags:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.SupportedEncryptionTypes:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.SamAccountType:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.UserAccountControlComputed:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DirectoryType:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.MembershipType:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DelegatedMsaState:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.ApprovalRequestState:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.Integer;
		// Binary-like types, and Sid further down, are reported as OctetString. DateTime is
		// reported as GeneralizedTime, never as UTCTime.
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Binary:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Image:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Guid:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.LogonHours:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.UnicodePwd:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.OctetString;
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DateTime:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.GeneralizedTime;
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DNWithString:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.DistinguishedNameWithString;
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.SecurityDescriptor:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.SecurityDescriptor;
		// Timestamp, AccountExpires and the other listed 64-bit types are reported as INTEGER8,
		// which parses back to Int64.
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Int64:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Int64QuantifiedSize:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Timestamp:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.ExchangeRecipientTypeDetails:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.ExchangeRemoteRecipientType:
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.AccountExpires:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.LargeInteger;
		case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Sid:
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.OctetString;
		// For an unlisted type, the first call retries once with GetBaseSyntax and
		// returnUnknownAsEnum true. If the base syntax is listed, its name is returned; otherwise
		// the second call returns the G-format enum member name of that base syntax.
		default:
			if (returnUnknownAsEnum)
			{
				return syntax.ToString("G");
			}
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.ToString(global::Daldalio.Adaxes.Directory.Schema.SyntaxTypeExtensions.GetBaseSyntax(syntax), true);
		}
	}

}

}
