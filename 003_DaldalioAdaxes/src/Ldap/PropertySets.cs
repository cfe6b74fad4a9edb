/*
 * Holds fixed Guid identifiers for named property sets, each parsed once from its string form when
 * the class is first used and then read by code elsewhere in the same assembly. They are static
 * readonly fields rather than constants because C# has no Guid constants.
 */
using System;

namespace Daldalio.Adaxes.Ldap
{
	/// <summary>
	/// If any string below were malformed, the Guid constructor would throw FormatException during
	/// type initialization, and the first access to any field of this class would then fail with
	/// TypeInitializationException, not just access to the bad one.
	/// </summary>
	internal static class PropertySets
	{
		/// <summary>
		/// Guid is a value type, so reading a field hands the caller a copy; together with readonly
		/// this keeps the stored identifier from being changed after initialization.
		/// </summary>
		public static readonly Guid DnsHostNameAttributes = new Guid("72e39547-7b18-11d1-adef-00c04fd8d5cd");
		public static readonly Guid DomainOtherParameters = new Guid("b8119fd0-04f6-4762-ab7a-4986c76b3f9a");
		public static readonly Guid DomainPassword = new Guid("c7407360-20bf-11d0-a768-00aa006e0529");
		public static readonly Guid EmailInformation = new Guid("e45795b2-9455-11d1-aebd-0000f80367c1");
		public static readonly Guid GeneralInformation = new Guid("59ba2f42-79a2-11d0-9020-00c04fc2d3cf");
		public static readonly Guid Membership = new Guid("bc0ac240-79a9-11d0-9020-00c04fc2d4cf");
		public static readonly Guid PersonalInformation = new Guid("77b5b886-944a-11d1-aebd-0000f80367c1");
		public static readonly Guid PublicInformation = new Guid("e48d0154-bcf8-11d1-8702-00c04fb96050");
		public static readonly Guid RasInformation = new Guid("037088f8-0ae1-11d2-b422-00a0c968f939");
		public static readonly Guid UserAccountRestrictions = new Guid("4c164200-20c0-11d0-a768-00aa006e0529");
		public static readonly Guid UserLogon = new Guid("5f202010-79a5-11d0-9020-00c04fc2d4cf");
		public static readonly Guid WebInformation = new Guid("e45795b3-9455-11d1-aebd-0000f80367c1");
		/// <summary>
		/// Guid parsing ignores the case of hex letters and Guid equality compares the 128-bit
		/// value, so the upper-case strings from here on behave the same as the lower-case ones
		/// above, and ToString() returns lower-case text for both.
		/// </summary>
		public static readonly Guid ExchangeProperties = new Guid("D8F76534-EAFF-4C38-9B4C-D6C0C29365BB");
		public static readonly Guid ExchangeGeneralProperties = new Guid("87547735-7D75-4D9F-BDA3-EEBD1789397A");
        public static readonly Guid ExchangeEmailAddressesProperties = new Guid("EB7861A9-DCE0-434D-A2D9-59B062310BB6");
        public static readonly Guid ExchangeSendAsProperties = new Guid("A97C32B0-69D7-47CA-BBC2-0A815C18BCA3");
        public static readonly Guid ExchangeSendOnBehalfProperties = new Guid("B9BBF393-6BF6-4C82-8957-2DDC25DA169D");
        public static readonly Guid ExchangeMailboxRightsProperties = new Guid("C7C0C556-62F7-45E5-B12D-ABFF8A857A84");
        public static readonly Guid ExchangeMailTipProperties = new Guid("274614ED-130F-40BC-BC72-601F0C1D5138");
        public static readonly Guid ExchangeDeliveryOptionsProperties = new Guid("82E50D86-1850-4EEE-9792-82D61A45F53A");
        public static readonly Guid ExchangeMessageDeliveryRestrictionsProperties = new Guid("7A2F504B-F7A7-4D21-B731-8FF9E9BBF48E");
        public static readonly Guid ExchangeMessageModerationProperties = new Guid("79511D62-2638-4E80-A59B-24D92ABCE291");
        public static readonly Guid ExchangeMessageSizeRestrictionsProperties = new Guid("61A0C1FD-9866-46EF-8BD4-60D792DFE554");
        public static readonly Guid ExchangeMailboxQuotasProperties = new Guid("DD6540B6-CA2B-45C6-8D0D-EFBCD51EBD3E");
        public static readonly Guid ExchangeMailboxPoliciesProperties = new Guid("2C902617-EA87-4AEE-A26A-C3DCA79B38BE");
        public static readonly Guid ExchangeUMFeatureProperties = new Guid("CA1A1A17-09D6-4AA7-8369-2B936CCBC674");
        public static readonly Guid ExchangeActiveSyncFeatureProperties = new Guid("360B7E6B-8042-436E-9117-D9691B10AC0F");
        public static readonly Guid ExchangeOutlookAppProperties = new Guid("F60B34ED-3B9D-4FBF-8397-A02829B88B95");
        public static readonly Guid ExchangeArchiveFeatureProperties = new Guid("3BEF8F48-F5E4-422D-B100-168D4F06ABD9");
        public static readonly Guid ExchangeMapiFeatureProperties = new Guid("3CF80F35-49ED-4BEF-B41F-88C7456BE394");
        public static readonly Guid ExchangeOwaFeatureProperties = new Guid("31DE0C27-4D5A-4E23-8F9C-7CB179635D35");
        public static readonly Guid ExchangeRetentionHoldFeatureProperties = new Guid("795AB3ED-D1B4-49D1-8D16-1C47F2CF2ED7");
        public static readonly Guid ExchangeLitigationHoldFeatureProperties = new Guid("3D497EF4-E358-4EB7-91A3-1E16EA054AFF");
        public static readonly Guid ExchangePop3FeatureProperties = new Guid("AF777E74-5ACB-4848-864C-70707B78C2C3");
        public static readonly Guid ExchangeImapFeatureProperties = new Guid("BB3BD947-9C0F-4B38-AACC-2F3BFE301453");
        public static readonly Guid ExchangeAutoReplyConfigurationProperties = new Guid("4F16A030-3C93-4935-8C7F-A9ABEBC60693");
		public static readonly Guid ExchangeCalendarSettingsProperties = new Guid("16CAAFF5-74D3-429D-8D66-BCBA270C075C");
		public static readonly Guid ExchangeCalendarPermissionsProperties = new Guid("856AF5A9-CFDD-43B7-861D-9140DBA612A8");
		public static readonly Guid ExchangeResourceBookingDelegatesProperties = new Guid("54EC1E4F-EF4B-4748-BE46-AAEF8128E5A0");
		public static readonly Guid ExchangeResourceBookingPoliciesProperties = new Guid("F4D606E9-DBD1-4156-83F1-5A293FC1A715");
		public static readonly Guid ExchangeResourceCalendarSettingsProperties = new Guid("9D6B9575-65F0-4AC4-8421-5FDDFD383533");
		public static readonly Guid Microsoft365AccountProperties = new Guid("683AEA04-F847-4CEB-8D0B-B9534EB0EEEC");
        public static readonly Guid AdaxesCustomAttributes = new Guid("609CEF0E-7B62-436D-A621-CFAE0740BDD1");
		/// <summary>
		/// Compare against these fields with Guid equality; comparing string forms instead would
		/// depend on letter case and on format details such as braces or hyphens.
		/// </summary>
		public static readonly Guid RuleBasedMembershipProperties = new Guid("363CA689-8E74-4048-843F-0499C80AD0E6");
		public static readonly Guid RuleBasedMembershipUpdateScheduleProperties = new Guid("22195E1E-719C-48DD-B7AA-EF384A06B855");
	}
}
