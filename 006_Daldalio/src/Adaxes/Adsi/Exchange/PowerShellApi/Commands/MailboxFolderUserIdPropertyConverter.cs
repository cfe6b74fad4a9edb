using System;
using System.Globalization;
using System.Management.Automation;

using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Turns a mailbox folder permission user into one string: the special users become their
	/// names, other users an SMTP or SID principal id, then an identity, and failing all of these
	/// the value's own string form.
	/// </summary>
	internal class MailboxFolderUserIdPropertyConverter : PSPropertyConverter
	{
		public static readonly MailboxFolderUserIdPropertyConverter Instance = new MailboxFolderUserIdPropertyConverter();

		public override object ConvertToPowerShell(object value)
		{
			// The resulting value is expected to be serialized and deserialized exactly at the below steps:
			//   A string value shall be deserialized into System.String:
			//     System.String -> System.Security.Principal.SecurityIdentifier -> Microsoft.Exchange.Data.Common.ExchangePrincipal -> System.String
			return value;
		}

		public override object ConvertFromPowerShell(object psValue)
		{
			if (psValue == null)
				return null;

			// A value that is not a PSObject has no properties to inspect, so it can only be
			// turned into a string.
			PSObject psObj = psValue as PSObject;

			// The UserId shall usually be a string, otherwise fall through to string conversion
			if (psObj == null)
				return ConvertToString(psValue);

			// Missing, empty or unrecognised UserType values give Unknown, so such entries go on
			// to the recipient lookup below.
			MailboxFolderUserType userType = GetUserType(psObj);

			// At first see if we have the special users within the permissions list
			if (userType == MailboxFolderUserType.Default)
				return "Default";
			if (userType == MailboxFolderUserType.Anonymous)
				return "Anonymous";

			// PowerShell returns UserId instead of ADRecipient for old mailboxes (prior to Exchange2010, checked experimentally in Exchange2010)
			// Try to merge them
			PSPropertyInfo adRecipientProp = psObj.Properties["ADRecipient"] ?? psObj.Properties["RecipientPrincipal"];
			if (adRecipientProp == null)
				return ConvertToString(psValue);

			object adRecipientVal = adRecipientProp.Value;
			if (adRecipientVal == null)
				return ConvertToString(psValue);

			PSObject adRecipientObj = adRecipientVal as PSObject;
			if (adRecipientObj == null)
				return ConvertToString(psValue);

			// External principals are keyed by their original SMTP address and internal ones by
			// SID; if the chosen key is missing, both fall through to Identity.
			if (IsExternalUserPrincipal(adRecipientObj))
			{
				PSPropertyInfo originalSmtpAddress = adRecipientObj.Properties["OriginalSmtpAddress"];
				if (originalSmtpAddress != null && originalSmtpAddress.Value != null)
					return new SecurityPrincipalId(SecurityPrincipalIdType.SmtpAddress, (string)ConvertToString(originalSmtpAddress.Value)).ToString();
			}
			else
			{
				// SID first
				PSPropertyInfo sid = adRecipientObj.Properties["Sid"];
				if (sid != null && sid.Value != null)
					return new SecurityPrincipalId(SecurityPrincipalIdType.Sid, (string)ConvertToString(sid.Value)).ToString();
			}

			// Followed by identity
			PSPropertyInfo identity = adRecipientObj.Properties["Identity"];

			if (identity != null && identity.Value != null)
				return ConvertToString(identity.Value);

			// Fallback
			return ConvertToString(psValue);
		}

		private enum MailboxFolderUserType
		{
			Anonymous,
			Default,
			Internal,
			External,
			Unknown
		}

		private static MailboxFolderUserType GetUserType(PSObject obj)
		{
			PSPropertyInfo userTypeObj = obj.Properties["UserType"];

			if (userTypeObj == null)
				return MailboxFolderUserType.Unknown;

			if (userTypeObj.Value == null)
				return MailboxFolderUserType.Unknown;

			// Invariant culture keeps the text that Enum.Parse sees the same on every machine
			// locale.
			string userTypeStr = (string)LanguagePrimitives.ConvertTo(userTypeObj.Value, typeof(string), CultureInfo.InvariantCulture);
			
			if (string.IsNullOrEmpty(userTypeStr))
				return MailboxFolderUserType.Unknown;
			
			try
			{
				// The parse is case-sensitive, so a value differing only in case becomes Unknown;
				// a numeric string parses even when it names no member.
				return (MailboxFolderUserType)(Enum.Parse(typeof(MailboxFolderUserType), userTypeStr));
			}
			catch (ArgumentException)
			{
				return MailboxFolderUserType.Unknown;
			}
		}

		private static object ConvertToString(object psValue)
		{
			return LanguagePrimitives.ConvertTo(psValue, typeof(string), CultureInfo.InvariantCulture);
		}

		private static bool IsExternalUserPrincipal(PSObject recipient)
		{
			PSPropertyInfo recipientType = recipient.Properties["Type"];
			// An ordinal comparison against a boxed non-string value is false, so a Type that is
			// not a string counts as internal.
			return StringComparer.Ordinal.Equals(recipientType?.Value, "ExternalUserPrincipal");
		}
	}
}
