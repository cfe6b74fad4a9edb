/*
 * Holds schemaIDGUID strings of directory classes and attributes, plus a few rights GUIDs, all in
 * hyphenated text form. A GUID names a class or attribute independently of its display name, and
 * access control entries use these GUIDs as object types to scope a right to one class or
 * attribute. The strings mix upper- and lower-case hex, so compare them case-insensitively or
 * parse them with Guid.
 */
namespace Daldalio.Adaxes.Ldap
{
    public static class SchemaGuids
    {
        // The GUIDs for classSchema
        public const string User = "bf967aba-0de6-11d0-a285-00aa003049e2";
        public const string Group = "bf967a9c-0de6-11d0-a285-00aa003049e2";
        public const string InetOrgPerson = "4828cc14-1437-45bc-9b07-ad6f015e5f28";
        public const string Computer = "bf967a86-0de6-11d0-a285-00aa003049e2";
        public const string Container = "bf967a8b-0de6-11d0-a285-00aa003049e2";
        public const string Contact = "5cb41ed0-0e4c-11d0-a286-00aa003049e2";
        /// <summary>
        /// This and the other Adm entries are not part of the built-in Active Directory schema, so
        /// they resolve only in a directory whose schema has been extended with them.
        /// </summary>
        public const string AdmRole = "748d3b0a-702d-4a9e-80ff-8c4099a6eb1e";
        public const string AdmRoleAssignment = "fc60b03d-ba8c-4905-97c5-533f78f4a64f";
        public const string AdmBusinessUnit = "DCECF1AE-B3FF-4d04-9ADD-D52D32EDE297";
        public const string AdmPropertyPattern = "506f4627-80f1-4f88-a457-c9bce1912099";
        public const string AdmPropertyPatternItem = "30809391-df99-49c8-b1ef-fdc0ea05de37";
        public const string AdmActivityScopeItem = "42E80F0A-28EC-41d7-B903-609276443B8E";
        public const string AdmCollectionItem = "2F21B1B0-E5F3-493f-9D87-540DBAE3A364";
        public const string AdmBusinessRule = "5D287090-755F-4591-A1C4-8D785976DE0B";
        public const string AdmCustomCommand = "27A3B0E4-E179-4824-8901-117EE0940EDE";
        public const string AdmConditionedActionsContainer = "3BB87474-29B4-4159-8700-5BA761D47041";
        public const string AdmCondition = "8EFEC203-8067-4303-8541-5A9B26AAA083";
        public const string AdmAction = "44A45F49-EE2E-4227-AB70-7AA86DDBC8C2";
        public const string AdmRolePermission = "b3df9edb-b0a9-4045-b1ec-dccc448f6faf";
        public const string AdmManagedDomain = "83a5830a-2ed3-4181-b96e-0468946e4119";
        public const string AdmApprovalRequest = "9DE068FF-5C23-4cf5-8AC2-0CC39507FBFC";
        public const string AdmServiceLog = "cab7a180-508e-429a-91f5-9bdd1cd1b3fe";
        public const string AdmConfigurationObjectContainer = "5B3F8E25-1B50-40DA-B180-6282382AD64E";

        // The GUIDs for attributeSchema
        public const string UserAccountControl = "bf967a68-0de6-11d0-a285-00aa003049e2";
        public const string UserPassword = "bf967a6e-0de6-11d0-a285-00aa003049e2";
        /// <summary>
        /// In an object-specific ACE, an attribute GUID such as PwdLastSet's limits a read-property
        /// or write-property right to that single attribute, for example granting write on
        /// pwdLastSet alone.
        /// </summary>
        public const string PwdLastSet = "bf967a0a-0de6-11d0-a285-00aa003049e2";
        public const string LockoutTime = "28630ebf-41d5-11d1-a9c1-0000f80367c1";
        /// <summary>
        /// Putting Member's GUID in a write-property ACE is what lets a trustee add or remove group
        /// members.
        /// </summary>
        public const string Member = "bf9679c0-0de6-11d0-a285-00aa003049e2";
        public const string CountryCode = "5fd42471-1262-11d0-a060-00aa006c33ed";
        public const string Co = "f0f8ffa7-1191-11d0-a060-00aa006c33ed";
        public const string AdmRoleAssignments = "49507CF3-CD85-414f-8BB0-1A523751FB5B";
        public const string AdmWebUIPreferences = "c9e9c413-34f2-4980-a89d-338eda53a899";
        public const string AdmFavoriteObjects = "014b6850-d5c5-4c51-8c85-83ea42115055";
        public const string AdmApprovalState = "ED283D81-C44A-40dc-AC2E-1B0D6636A5A8";
        public const string AdmDenialOrCancelingReason = "85A00CE6-B139-4e69-9991-A5AA98E67A41";
        public const string AdmTrusteeApproversGuid = "10BA605F-7C0B-445e-B03E-4DDD8904FBDF";
        public const string AdmGroupApproversGuid = "7E08D868-E392-4223-98FA-9F3BB8BD7CE1";
        public const string AdmManagerOfTrusteeIsApprover = "FF2E6A6D-156B-4868-B3B2-F70200F2B24B";
        public const string AdmOwnerOfRequestorOUIsApprover = "955AA00E-68B1-4965-B316-2B028CBEECB5";
        public const string AdmManagerOfTargetObjectIsApprover = "C3E1858F-5A59-44E5-9D77-6D0B1E2D0E02";
        public const string AdmOwnerOfTargetObjectOUIsApprover = "4BC9DCA6-4060-45B2-9332-B2FD4482502F";
        public const string AdmProcessedByGuid = "6657F2EF-EDF0-475a-90E8-1EAB96B4EA8B";
        public const string AdmProcessedByObjectDomain = "AC4059ED-BC5C-4e1e-8CB3-11B8EDDF357A";
        public const string AdmCanNotChangePassword = "60B10D64-0F1B-465f-8CC0-BEF2DE541343";
        public const string AdmLocalDataStorageId = "3B9873BF-7DD0-42CF-95DB-15994E19AA90";
        /// <summary>
        /// Name is an attribute; the five entries after it are the built-in Reset Password and
        /// Change Password extended rights and the Personal Information, Phone and Mail Options and
        /// Web Information property sets.
        /// </summary>
        public const string Name = "bf967a0e-0de6-11d0-a285-00aa003049e2";
        /// <summary>
        /// ResetPassword lets a trustee set a password without knowing the old one, while
        /// ChangePassword requires the old password.
        /// </summary>
        public const string ResetPassword = "00299570-246d-11d0-a768-00aa006e0529";
        public const string ChangePassword = "ab721a53-1e2f-11d0-9819-00aa0040529b";
        /// <summary>
        /// A property-set GUID in an ACE grants the right over every attribute in that set at once,
        /// for example reading all personal-information attributes.
        /// </summary>
        public const string PersonalInformation = "77b5b886-944a-11d1-aebd-0000f80367c1";
        public const string PhoneAndMailOptions = "e45795b2-9455-11d1-aebd-0000f80367c1";
        public const string WebInformation = "e45795b3-9455-11d1-aebd-0000f80367c1";
        public const string AdmPasswordSelfServiceUnblockTimestamp = "5FD6E6DB-33B1-4DDB-A5B1-62F1E0C8F642";
    }
}
