namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    ///   Contains names of well-known fields present in all directory object grid views.
    /// </summary>
    public static class WellKnownDirectoryObjectFields
    {
        /// <summary>
        ///   Identifies the address field.
        /// </summary>
        public const string Address = "wkfield-address";

        /// <summary>
        ///   Identifies the principal can join computer field.
        /// </summary>
        public const string PrincipalCanJoinComputer = "wkfield-principalCanJoinComputer";

        /// <summary>
        ///   Identifies the password expiration field.
        /// </summary>
        public const string PasswordExpiration = "wkfield-passwordExpiration";

        /// <summary>
        ///   Identifies the create computer options field.
        /// </summary>
        public const string CreateComputerOptions = "wkfield-createComputerOptions";

        /// <summary>
        ///   Identifies the computer role field.
        /// </summary>
        public const string ComputerRole = "wkfield-computerRole";

        /// <summary>
        ///   Identifies the show create mailbox form field.
        /// </summary>
        public const string ShowCreateMailboxForm = "wkfield-showCreateMailboxForm";
    }
}
