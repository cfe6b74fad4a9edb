/*
 * Classifies a security principal string as an SMTP address, a SID or unknown. An SMTP address is
 * stored without its prefix, and ToString adds the prefix back, so "SMTP:a@b" parses to an
 * SmtpAddress with value "a@b" and prints again as "SMTP:a@b".
 */
using System;

using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal class SecurityPrincipalId
	{
		private const string smtpPrefix = "SMTP:";

		public SecurityPrincipalIdType IdType { get; }

		public string Value { get; }

		public SecurityPrincipalId(SecurityPrincipalIdType idType, string value)
		{
			IdType = idType;
			Value = value;
		}

		public override string ToString()
		{
			if (IdType == SecurityPrincipalIdType.SmtpAddress)
			{
				return smtpPrefix + Value;
			}

			return Value;
		}

		public static SecurityPrincipalId Parse(string str)
		{
			// A null or empty input becomes Unknown and keeps that same null or empty value.
			if (string.IsNullOrEmpty(str))
			{
				return new SecurityPrincipalId(SecurityPrincipalIdType.Unknown, str);
			}

			// The ordinal match is case-sensitive, so a lowercase "smtp:" prefix falls through to
			// the SID check and ends up as Unknown.
			if (str.StartsWith(smtpPrefix, StringComparison.Ordinal))
			{
				return new SecurityPrincipalId(
					SecurityPrincipalIdType.SmtpAddress,
					str.Substring(smtpPrefix.Length));
			}

			Sid sid;
			if (Sid.TryParse(str, out sid))
			{
				// The parsed Sid is used only as a test. The stored value is the original string.
				return new SecurityPrincipalId(SecurityPrincipalIdType.Sid, str);
			}

			return new SecurityPrincipalId(SecurityPrincipalIdType.Unknown, str);
		}
	}
}
