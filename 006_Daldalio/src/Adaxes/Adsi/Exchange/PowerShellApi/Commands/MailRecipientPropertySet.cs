/*
 * Holds the recipient settings common to the derived sets. The protected constructor fills the
 * inherited Properties collection with one PSProperty per setting, and derived constructors, which
 * run after it, add their own entries. Typed properties read and write those entries by their
 * constant names, some lists can also be changed through Add and Remove counterparts, and fifteen
 * numbered custom-attribute entries are reached by index. AddContainedObjectIdsToConverter walks
 * the entries named by the virtual AddPropertyNamesWithObjectIds and hands every object id they
 * hold to a reference converter.
 */
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Management;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal abstract class MailRecipientPropertySet : ADObjectPropertySet
	{
		public const string ExchangeVersionName = "ExchangeVersion";
		public const string AliasName = "Alias";
		/// <summary>
		/// Only a prefix: the registered keys are CustomAttribute1 through CustomAttribute15, built
		/// by BuildCustomAttributeName, and no entry is registered under this bare name.
		/// </summary>
		public const string CustomAttributeName = "CustomAttribute";
		public const string SimpleDisplayNameName = "SimpleDisplayName";
		public const string EmailAddressesName = "EmailAddresses";
		public const string EmailAddressPolicyEnabledName = "EmailAddressPolicyEnabled";
		public const string HiddenFromAddressListsEnabledName = "HiddenFromAddressListsEnabled";
		public const string AcceptMessagesOnlyFromName = "AcceptMessagesOnlyFrom";
		public const string AcceptMessagesOnlyFromDLMembersName = "AcceptMessagesOnlyFromDLMembers";
		public const string AcceptMessagesOnlyFromSendersOrMembersName = "AcceptMessagesOnlyFromSendersOrMembers";
		public const string RejectMessagesFromName = "RejectMessagesFrom";
		public const string RejectMessagesFromDLMembersName = "RejectMessagesFromDLMembers";
		public const string RejectMessagesFromSendersOrMembersName = "RejectMessagesFromSendersOrMembers";
		public const string RequireSenderAuthenticationEnabledName = "RequireSenderAuthenticationEnabled";
		public const string RecipientLimitsName = "RecipientLimits";
		public const string GrantSendOnBehalfToName = "GrantSendOnBehalfTo";
		public const string BypassModerationFromSendersOrMembersName = "BypassModerationFromSendersOrMembers";
		public const string ModerationEnabledName = "ModerationEnabled";
		public const string ModeratedByName = "ModeratedBy";
		public const string SendModerationNotificationsName = "SendModerationNotifications";
		public const string MaxReceiveSizeName = "MaxReceiveSize";
		public const string MaxSendSizeName = "MaxSendSize";
		public const string MailTipName = "MailTip";
		public const string LegacyExchangeDNName = "LegacyExchangeDN";
		public const string DescriptionName = "Description";
		public const string PrimarySmtpAddressName = "PrimarySmtpAddress";
		public const string RecipientTypeFieldName = "RecipientType";
		public const string RecipientTypeDetailsFieldName = "RecipientTypeDetails";

		/// <summary>
		/// Protected, so only derived sets are built; their constructors run after this one and add
		/// their own keys to the same collection.
		/// </summary>
		protected MailRecipientPropertySet()
		{
			Properties.Add(ExchangeVersionName, new PSProperty(ExchangeVersionName, ExchangeVersionPSPropertyConverter.Instance));
			Properties.Add(AliasName, new PSProperty(AliasName));
			// Registers 15 custom-attribute entries for indices 1 to 15 inclusive: with i = 1 the
			// key is CustomAttribute1, and with i = 15 it is CustomAttribute15.
			for (int i = 1; i <= 15; i++)
			{
				string customAttributeName = BuildCustomAttributeName(i);
				Properties.Add(customAttributeName, new PSProperty(customAttributeName));
			}
			Properties.Add(SimpleDisplayNameName, new PSProperty(SimpleDisplayNameName));
			Properties.Add(DescriptionName, new PSProperty(DescriptionName));
			// List-valued settings use StringsConverter and single text values such as
			// LegacyExchangeDN use StringConverter, while entries built without a converter
			// argument get whatever the plain PSProperty constructor sets up.
			Properties.Add(EmailAddressesName, new PSProperty(EmailAddressesName, PrimitivesPSPropertyConverter.StringsConverter));
			Properties.Add(EmailAddressPolicyEnabledName, new PSProperty(EmailAddressPolicyEnabledName));
			Properties.Add(HiddenFromAddressListsEnabledName, new PSProperty(HiddenFromAddressListsEnabledName));
			Properties.Add(GrantSendOnBehalfToName, new PSProperty(GrantSendOnBehalfToName, PrimitivesPSPropertyConverter.StringsConverter));
			// RecipientLimits and the two size limits use dedicated converters. The typed getters
			// below cast their values to int? and ByteQuantifiedSize?, so the stored values must
			// box to those types or be null.
			Properties.Add(RecipientLimitsName, new PSProperty(RecipientLimitsName, IntUnlimitedValuePSPropertyConverter.Instance));
			Properties.Add(AcceptMessagesOnlyFromName, new PSProperty(AcceptMessagesOnlyFromName, PrimitivesPSPropertyConverter.StringsConverter));
			Properties.Add(AcceptMessagesOnlyFromDLMembersName, new PSProperty(AcceptMessagesOnlyFromDLMembersName, PrimitivesPSPropertyConverter.StringsConverter));
			Properties.Add(AcceptMessagesOnlyFromSendersOrMembersName, new PSProperty(AcceptMessagesOnlyFromSendersOrMembersName, PrimitivesPSPropertyConverter.StringsConverter));
			Properties.Add(RejectMessagesFromName, new PSProperty(RejectMessagesFromName, PrimitivesPSPropertyConverter.StringsConverter));
			Properties.Add(RejectMessagesFromDLMembersName, new PSProperty(RejectMessagesFromDLMembersName, PrimitivesPSPropertyConverter.StringsConverter));
			Properties.Add(RejectMessagesFromSendersOrMembersName, new PSProperty(RejectMessagesFromSendersOrMembersName, PrimitivesPSPropertyConverter.StringsConverter));
			Properties.Add(RequireSenderAuthenticationEnabledName, new PSProperty(RequireSenderAuthenticationEnabledName));
			Properties.Add(MaxReceiveSizeName, new PSProperty(MaxReceiveSizeName, ByteQuantifiedSizePSPropertyConverter.Instance));
			Properties.Add(MaxSendSizeName, new PSProperty(MaxSendSizeName, ByteQuantifiedSizePSPropertyConverter.Instance));
			Properties.Add(ModerationEnabledName, new PSProperty(ModerationEnabledName));
			Properties.Add(ModeratedByName, new PSProperty(ModeratedByName, PrimitivesPSPropertyConverter.StringsConverter));
			Properties.Add(BypassModerationFromSendersOrMembersName, new PSProperty(BypassModerationFromSendersOrMembersName, PrimitivesPSPropertyConverter.StringsConverter));
			Properties.Add(SendModerationNotificationsName, new PSProperty(SendModerationNotificationsName, SendModerationNotificationsPSPropertyConverter.Instance));
			Properties.Add(MailTipName, new PSProperty(MailTipName));
			Properties.Add(LegacyExchangeDNName, new PSProperty(LegacyExchangeDNName, PrimitivesPSPropertyConverter.StringConverter));
			Properties.Add(PrimarySmtpAddressName, new PSProperty(PrimarySmtpAddressName, PrimitivesPSPropertyConverter.StringConverter));
			Properties.Add(RecipientTypeFieldName, new PSProperty(RecipientTypeFieldName, RecipientTypeConverter));
			Properties.Add(RecipientTypeDetailsFieldName, new PSProperty(RecipientTypeDetailsFieldName, RecipientTypeDetailsConverter));
		}

		public AdmVersion ExchangeVersion
		{
			// No setter, so callers of this class can only read the version, and the direct cast
			// has no fallback for a value of another type.
			get { return (AdmVersion)Properties[ExchangeVersionName].Value; }
		}

		public string Alias
		{
			// Plain cast to string: null passes, and a non-string value throws.
			get { return (string)Properties[AliasName].Value; }
			set { Properties[AliasName].Value = value; }
		}

		public string SimpleDisplayName
		{
			get { return (string)Properties[SimpleDisplayNameName].Value; }
			set { Properties[SimpleDisplayNameName].Value = value; }
		}

		public string[] EmailAddresses
		{
			// Direct casts like this one throw InvalidCastException if the entry holds something
			// other than a string[], and return null when the entry is null.
			get { return (string[])Properties[EmailAddressesName].Value; }
			set { Properties[EmailAddressesName].Value = value; }
		}

		public string[] EmailAddressesAdd
		{
			// The Add and Remove variants route through the base-class GetPropertyModification and
			// SetPropertyModification with the same EmailAddresses key, so the full list and its
			// Add and Remove forms all address one entry.
			get { return GetPropertyModification<string>(EmailAddressesName, ValueModification.Add); }
			set { SetPropertyModification(EmailAddressesName, ValueModification.Add, value); }
		}

		public string[] EmailAddressesRemove
		{
			get { return GetPropertyModification<string>(EmailAddressesName, ValueModification.Remove); }
			set { SetPropertyModification(EmailAddressesName, ValueModification.Remove, value); }
		}

		public bool EmailAddressPolicyEnabled
		{
			// Passes false to GetValueAsBoolean, the same argument every boolean getter in this
			// class uses.
			get { return Properties[EmailAddressPolicyEnabledName].GetValueAsBoolean(false); }
			set { Properties[EmailAddressPolicyEnabledName].Value = value; }
		}

		public bool HiddenFromAddressListsEnabled
		{
			get { return Properties[HiddenFromAddressListsEnabledName].GetValueAsBoolean(false); }
			set { Properties[HiddenFromAddressListsEnabledName].Value = value; }
		}

		public string[] GrantSendOnBehalfTo
		{
			get { return (string[])Properties[GrantSendOnBehalfToName].Value; }
			set { Properties[GrantSendOnBehalfToName].Value = value; }
		}

		public int? RecipientLimits
		{
			// Casting to int? unboxes a null value to null and a boxed int to its value; any other
			// stored type throws.
			get { return (int?)Properties[RecipientLimitsName].Value; }
			set { Properties[RecipientLimitsName].Value = value; }
		}

		public string[] AcceptMessagesOnlyFrom
		{
			get { return (string[])Properties[AcceptMessagesOnlyFromName].Value; }
			set { Properties[AcceptMessagesOnlyFromName].Value = value; }
		}

		public string[] AcceptMessagesOnlyFromDLMembers
		{
			get { return (string[])Properties[AcceptMessagesOnlyFromDLMembersName].Value; }
			set { Properties[AcceptMessagesOnlyFromDLMembersName].Value = value; }
		}

		public string[] AcceptMessagesOnlyFromSendersOrMembers
		{
			get { return (string[])Properties[AcceptMessagesOnlyFromSendersOrMembersName].Value; }
			set { Properties[AcceptMessagesOnlyFromSendersOrMembersName].Value = value; }
		}

		public string[] RejectMessagesFrom
		{
			get { return (string[])Properties[RejectMessagesFromName].Value; }
			set { Properties[RejectMessagesFromName].Value = value; }
		}

		public string[] RejectMessagesFromDLMembers
		{
			get { return (string[])Properties[RejectMessagesFromDLMembersName].Value; }
			set { Properties[RejectMessagesFromDLMembersName].Value = value; }
		}

		public string[] RejectMessagesFromSendersOrMembers
		{
			get { return (string[])Properties[RejectMessagesFromSendersOrMembersName].Value; }
			set { Properties[RejectMessagesFromSendersOrMembersName].Value = value; }
		}

		public string[] RejectMessagesFromSendersOrMembersAdd
		{
			// Among the accept and reject lists, only RejectMessagesFromSendersOrMembers has Add
			// and Remove forms; the others are set as whole arrays.
			get { return GetPropertyModification<string>(RejectMessagesFromSendersOrMembersName, ValueModification.Add); }
			set { SetPropertyModification(RejectMessagesFromSendersOrMembersName, ValueModification.Add, value); }
		}

		public string[] RejectMessagesFromSendersOrMembersRemove
		{
			get { return GetPropertyModification<string>(RejectMessagesFromSendersOrMembersName, ValueModification.Remove); }
			set { SetPropertyModification(RejectMessagesFromSendersOrMembersName, ValueModification.Remove, value); }
		}

		public bool RequireSenderAuthenticationEnabled
		{
			get { return Properties[RequireSenderAuthenticationEnabledName].GetValueAsBoolean(false); }
			set { Properties[RequireSenderAuthenticationEnabledName].Value = value; }
		}

		public bool ModerationEnabled
		{
			get { return Properties[ModerationEnabledName].GetValueAsBoolean(false); }
			set { Properties[ModerationEnabledName].Value = value; }
		}

		public string[] BypassModerationFromSendersOrMembers
		{
			get { return (string[])Properties[BypassModerationFromSendersOrMembersName].Value; }
			set { Properties[BypassModerationFromSendersOrMembersName].Value = value; }
		}

		public string[] ModeratedBy
		{
			get { return (string[])Properties[ModeratedByName].Value; }
			set { Properties[ModeratedByName].Value = value; }
		}

		public ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM SendModerationNotifications
		{
			get
			{
				// A null entry yields ALWAYS. Otherwise the value is unboxed straight to the enum,
				// with no conversion step in this getter.
				object value = Properties[SendModerationNotificationsName].Value;
				if (value == null)
				{
					return ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ALWAYS;
				}

				return (ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM)value;
			}
			set { Properties[SendModerationNotificationsName].Value = value; }
		}

		public ByteQuantifiedSize? MaxReceiveSize
		{
			get { return (ByteQuantifiedSize?)Properties[MaxReceiveSizeName].Value; }
			set { Properties[MaxReceiveSizeName].Value = value; }
		}

		public ByteQuantifiedSize? MaxSendSize
		{
			get { return (ByteQuantifiedSize?)Properties[MaxSendSizeName].Value; }
			set { Properties[MaxSendSizeName].Value = value; }
		}

		public string MailTip
		{
			// MailTip and the string getters after it use GetValueAs<string>, while Alias and
			// SimpleDisplayName above use a direct cast.
			get { return Properties[MailTipName].GetValueAs<string>(); }
			set { Properties[MailTipName].Value = value; }
		}

		public string LegacyExchangeDN
		{
			// LegacyExchangeDN, like RecipientType and RecipientTypeDetails below, has no setter,
			// so it is read-only through this class.
			get { return Properties[LegacyExchangeDNName].GetValueAs<string>(); }
		}

		public string Description
		{
			get { return Properties[DescriptionName].GetValueAs<string>(); }
			set { Properties[DescriptionName].Value = value; }
		}

		public string PrimarySmtpAddress
		{
			get { return Properties[PrimarySmtpAddressName].GetValueAs<string>(); }
			set { Properties[PrimarySmtpAddressName].Value = value; }
		}

		public RecipientType RecipientType
		{
			get { return Properties[RecipientTypeFieldName].GetValueAs<RecipientType>(); }
		}

		public PSRecipientTypeDetails RecipientTypeDetails
		{
			get { return Properties[RecipientTypeDetailsFieldName].GetValueAs<PSRecipientTypeDetails>(); }
		}

		/// <summary>
		/// Builds the key from the index. Only indices 1 to 15 were registered by the constructor,
		/// so index 4 reads CustomAttribute4, while 0 or 16 names no registered entry.
		/// </summary>
		public string GetCustomAttributeValue(int index)
		{
			string customAttributeName = BuildCustomAttributeName(index);
			return (string)Properties[customAttributeName].Value;
		}

		public void SetCustomAttributeValue(int index, string value)
		{
			// Uses the same key building as the getter, so a value set for index 7 is read back by
			// GetCustomAttributeValue(7).
			string customAttributeName = BuildCustomAttributeName(index);
			Properties[customAttributeName].Value = value;
		}

		public static string BuildCustomAttributeName(int index)
		{
			// Invariant culture makes the key text independent of the current culture, so 12
			// always gives CustomAttribute12, matching the keys registered in the constructor.
			return CustomAttributeName + index.ToString(CultureInfo.InvariantCulture);
		}

		public void AddContainedObjectIdsToConverter(IAdmObjectReferenceConverter objectReferenceProvider)
		{
			// Collects the names first through the virtual method, so derived sets can add their
			// own id-bearing entries before any value is read.
			List<string> canonicalNameParameterNames = new List<string>();
			AddPropertyNamesWithObjectIds(canonicalNameParameterNames);
			foreach (string propertyName in canonicalNameParameterNames)
			{
				// Each name is looked up in Properties, so every name an override adds must be one
				// registered by a constructor.
				object value = Properties[propertyName].Value;
				// Null entries are skipped. A single string is passed as one id, and a string[] is
				// passed element by element, so {"a","b"} adds two ids. A value of any other type
				// is ignored.
				if (value != null)
				{
					string objectId = value as string;
					if (objectId != null)
					{
						objectReferenceProvider.AddApiSpecificObjectId(objectId);
					}
					else
					{
						string[] objectIds = value as string[];
						if (objectIds != null)
						{
							foreach (string subObjectId in objectIds)
							{
								objectReferenceProvider.AddApiSpecificObjectId(subObjectId);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Base list of nine id-bearing entries, all list-valued and registered by this class's
		/// constructor. Overrides can append further names to the same list, and calling the base
		/// keeps these nine.
		/// </summary>
		protected virtual void AddPropertyNamesWithObjectIds(List<string> canonicalNameParameterNames)
		{
			canonicalNameParameterNames.Add(AcceptMessagesOnlyFromName);
			canonicalNameParameterNames.Add(AcceptMessagesOnlyFromDLMembersName);
			canonicalNameParameterNames.Add(AcceptMessagesOnlyFromSendersOrMembersName);
			canonicalNameParameterNames.Add(RejectMessagesFromName);
			canonicalNameParameterNames.Add(RejectMessagesFromDLMembersName);
			canonicalNameParameterNames.Add(RejectMessagesFromSendersOrMembersName);
			canonicalNameParameterNames.Add(GrantSendOnBehalfToName);
			canonicalNameParameterNames.Add(BypassModerationFromSendersOrMembersName);
			canonicalNameParameterNames.Add(ModeratedByName);
		}
	}
}
