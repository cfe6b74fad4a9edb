namespace Daldalio.Adaxes.Utils
{
	using Daldalio.Adaxes.Directory.Schema;
	using Daldalio.Adaxes.Directory.ServerInfo;

	/// <summary>
	/// The NTDS-syntax form of <see cref="IPropertySyntaxDetector"/> that the older callers use
	/// (PropertyValueConverter.GetConverter, the value reference formatters, the LDAP filter
	/// description): the detected <see cref="Syntax"/> is mapped by its base syntax to the
	/// Active Directory attribute syntax that stores it.
	/// </summary>
	public static class PropertySyntaxDetectorExtensions
	{
		/// <summary>
		/// Detects the NTDS syntax of a property. A syntax with no Active Directory counterpart
		/// (Unknown) gives 0, which no well-known syntax has, so the converters pass the value through.
		/// </summary>
		public static NtdsSyntax DetectPropertySyntax(this IPropertySyntaxDetector detector, string name)
		{
			ExceptionHelper.ThrowIfNull(detector, "detector");
			Syntax syntax = detector.DetectSyntax(name);
			return syntax == null ? default(NtdsSyntax) : ToNtdsSyntax(syntax.Type);
		}

		private static NtdsSyntax ToNtdsSyntax(SyntaxType type)
		{
			switch (type)
			{
				case SyntaxType.CaseExactString:
					return NtdsSyntax.CaseExactString;
				case SyntaxType.PrintableString:
					return NtdsSyntax.PrintableString;
				case SyntaxType.NumericString:
					return NtdsSyntax.NumericString;
			}

			switch (type.GetBaseSyntax())
			{
				case SyntaxType.Binary:
					return NtdsSyntax.OctetString;
				case SyntaxType.Boolean:
					return NtdsSyntax.Boolean;
				case SyntaxType.DateTime:
					return NtdsSyntax.GeneralizedTime;
				case SyntaxType.DN:
					return NtdsSyntax.DistinguishedName;
				case SyntaxType.String:
					return NtdsSyntax.DirectoryString;
				case SyntaxType.Int32:
					return NtdsSyntax.Integer;
				case SyntaxType.Int64:
					return NtdsSyntax.LargeInteger;
				case SyntaxType.DNWithString:
					return NtdsSyntax.DistinguishedNameWithString;
				case SyntaxType.DNWithBinary:
					return NtdsSyntax.DistinguishedNameWithBinary;
				case SyntaxType.SecurityDescriptor:
					return NtdsSyntax.SecurityDescriptor;
				case SyntaxType.Sid:
					return NtdsSyntax.SecurityIdentifier;
				default:
					return default(NtdsSyntax);
			}
		}
	}
}
