/*
 * Holds fixed display names for directory object classes and for other object kinds such as
 * reports, security roles and business rules, each exposed as a string constant. Nothing is
 * computed: every member is a literal, and a caller picks the text by member name.
 */
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Utils {

	/// <summary>
	/// Because the members are const, their values are copied into every assembly that references
	/// them at compile time. Changing a literal here reaches those callers only after they are
	/// rebuilt.
	/// </summary>
	public static class ObjectClassDisplayNames {
		public const string OrganizationalUnit = "Organizational unit";
		public const string Container = "Container";
		public const string User = "User";
		public const string InetOrgPerson = "InetOrgPerson";
		public const string Computer = "Computer";
		public const string Group = "Group";
		public const string Contact = "Contact";
		/// <summary>
		/// The member name DomainDns maps to the plain text "Domain", so the member's name does not
		/// appear in its value.
		/// </summary>
		public const string DomainDns = "Domain";
		public const string RoomMailbox = "Room mailbox";
		public const string EquipmentMailbox = "Equipment mailbox";
		public const string LinkedMailbox = "Linked mailbox";
		public const string PublicFolderMailbox = "Public folder mailbox";
		public const string SystemMailbox = "System mailbox";

        /// <summary>
        /// Frequently named as VolumeClass, Volume.
        /// </summary>
		public const string Volume = "Shared folder";

        /// <summary>
        /// Frequently named as PrintQueueClass, PrintQueue.
        /// </summary>
		public const string PrintQueue = "Printer";

        public const string ManagedServiceAccount = "Managed service account";
		public const string GroupManagedServiceAccount = "Group managed service account";
		public const string DelegatedManagedServiceAccount = "Delegated managed service account";
        public const string Report = "Report";
        public const string ReportOverview = "Report overview";
        public const string ReportScheduledTask = "Report scheduled task";
        public const string SecurityRole = "Security role";
        public const string BusinessRule = "Business rule";
        public const string PropertyPattern = "Property pattern";
        public const string CustomCommand = "Custom command";
        public const string ScheduledTask = "Scheduled task";
        public const string BusinessUnit = "Business unit";
        public const string ApprovalRequest = "Approval request";
        public const string PasswordSelfServicePolicy = "Password self-service policy";
        public const string ManagedDomain = "Managed domain";
        public const string MicrosoftTenant = "Microsoft 365 tenant";
        /// <summary>
        /// This holds the same literal as MicrosoftTenant, so the two constants compare equal and a
        /// caller cannot tell them apart by value.
        /// </summary>
        public const string MicrosoftTenantLowerCase = "Microsoft 365 tenant";
        public const string WebInterfaceConfiguration = "Web interface configuration";
        public const string CommonSignInPage = "Common sign-in page";
        public const string ReportCategory = "Report category";
    }// static class
}
