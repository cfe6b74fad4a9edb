/*
 * Declares one identifier per injectable resource as a plain int enum with no explicit values, so
 * each member's number is its zero-based position in the list. Local is 0 and the last member,
 * YearNext, is 581, which makes 582 members in all. Members come in loose runs by name: recipient
 * types, relative dates, virtual column titles with their Yes/No variants, schedule words and
 * account options. The run from 507 to the end is sorted alphabetically. Several names that differ
 * only slightly are still separate values.
 */
namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// The enum has no [Flags] attribute and no explicit numbers, so inserting, removing or
    /// reordering any member changes the value of every member after it.
    /// </summary>
    public enum InjectableResourceId
    {
        /// <summary>
        /// Local's value of 0 makes it the value of default(InjectableResourceId) and of any unset
        /// field, so an id that was never assigned cannot be told apart from a deliberate Local.
        /// </summary>
        Local,
        /// <summary>
        /// Global (1), Universal (2), Security (3) and Distribution (4) follow in that order. These
        /// short scope words are separate from the combined LocalSecurity to
        /// MailEnabledDistribution run at 353 to 360.
        /// </summary>
        Global,
        Universal,
        Security,
        Distribution,
        NotAvailable,
        Anytime,
        /// <summary>
        /// AnytimeLowerCase (7) is its own value next to Anytime (6), and choosing one never yields
        /// the other.
        /// </summary>
        AnytimeLowerCase,
        Never,
        ThroughTemplate,
        FromToTemplate,
        AndTemplate,
        Everyday,
        /// <summary>
        /// Recipient type members run contiguously from 13 here to RecipientTypeRemoteGroupMailbox
        /// at 54, 42 values in all. Index i within the run has value 13 + i; for example,
        /// RecipientTypeRoomMailbox at index 4 is 17. This holds only while nothing is inserted
        /// before or inside the run.
        /// </summary>
        RecipientTypeUserMailbox,
        RecipientTypeLinkedMailbox,
        RecipientTypeSharedMailbox,
        RecipientTypeLegacyMailbox,
        RecipientTypeRoomMailbox,
        RecipinetTypeEquipmentMailbox,
        RecipientTypeMailContact,
        RecipientTypeMailUser,
        RecipientTypeMailEnabledUniversalDistributionGroup,
        RecipientTypeMailEnabledNonUniversalDistributionGroup,
        RecipientTypeMailEnabledUniversalSecurityGroup,
        RecipientTypeDynamicDistributionGroup,
        RecipientTypePublicFolder,
        RecipientTypeSystemAttendantMailbox,
        RecipientTypeSystemMailbox,
        RecipientTypeCrossForestMailContact,
        RecipientTypeUser,
        RecipientTypeContact,
        RecipientTypeUniversalDistributionGroup,
        RecipientTypeUniversalSecurityGroup,
        RecipientTypeNonUniversalGroup,
        RecipientTypeDisabledUser,
        RecipientTypeMicrosoftExchange,
        RecipientTypeArbitrationMailbox,
        RecipientTypeMailboxPlan,
        RecipientTypeLinkedUser,
        RecipientTypeRoomList,
        RecipientTypeDiscoveryMailbox,
        RecipientTypeRoleGroup,
        RecipientTypeRemoteUserMailbox,
        RecipientTypeComputer,
        RecipientTypeRemoteRoomMailbox,
        RecipientTypeRemoteEquipmentMailbox,
        RecipientTypeRemoteSharedMailbox,
        RecipientTypePublicFolderMailbox,
        RecipientTypeTeamMailbox,
        RecipientTypeRemoteTeamMailbox,
        RecipientTypeMonitoringMailbox,
        RecipientTypeGroupMailbox,
        RecipientTypeLinkedRoomMailbox,
        RecipientTypeAuditLogMailbox,
        RecipientTypeRemoteGroupMailbox,
        OneDay,
        DaysTemplate,
        /// <summary>
        /// Unspecified (57), Other (58), Null (205), None (361) and Unknown (394) are five
        /// unrelated values, and none of them is the enum's zero, which belongs to Local.
        /// </summary>
        Unspecified,
        Other,
        /// <summary>
        /// Today (59) through SometimeInFuture (69) form an eleven-member run in this order: Today,
        /// Yesterday and Tomorrow; then earlier/later pairs for week, month and year; then
        /// LongTimeAgo and SometimeInFuture.
        /// </summary>
        Today,
        Yesterday,
        Tomorrow,
        EarlierThisWeek,
        LaterThisWeek,
        EarlierThisMonth,
        LaterThisMonth,
        EarlierThisYear,
        LaterThisYear,
        LongTimeAgo,
        SometimeInFuture,
        /// <summary>
        /// Virtual column members start here at 70. In each Yes/No pair up to 117, Yes is declared
        /// first and is one less than No; for example, AdaxesVirtualColumnGroupAccountExpiredYes is
        /// 74 and AdaxesVirtualColumnGroupAccountExpiredNo is 75.
        /// </summary>
        AdaxesVirtualColumnParent,
        AdaxesVirtualColumnDomain,
        AdaxesVirtualColumnType,
        AdaxesVirtualColumnAccountExpired,
        AdaxesVirtualColumnGroupAccountExpiredYes,
        AdaxesVirtualColumnGroupAccountExpiredNo,
        AdaxesVirtualColumnGuest,
        AdaxesVirtualColumnGuestYes,
        AdaxesVirtualColumnGuestNo,
        AdaxesVirtualColumnDisabled,
        AdaxesVirtualColumnAccountLockedOut,
        AdaxesVirtualColumnPasswordNotRequired,
        AdaxesVirtualColumnReversiblePassword,
        AdaxesVirtualColumnPasswordNeverExpires,
        AdaxesVirtualColumnUseAes,
        AdaxesVirtualColumnSmartcardRequired,
        AdaxesVirtualColumnTrustedForDelegation,
        AdaxesVirtualColumnCannotBeDelegated,
        AdaxesVirtualColumnUseDesEncryptionTypes,
        AdaxesVirtualColumnKerberosPreAuthNotRequired,
        AdaxesVirtualColumnPasswordExpired,
        AdaxesVirtualColumnMustChangePassword,
        AdaxesVirtualColumnGroupDisabledYes,
        AdaxesVirtualColumnGroupDisabledNo,
        AdaxesVirtualColumnGroupLockedOutYes,
        AdaxesVirtualColumnGroupLockedOutNo,
        AdaxesVirtualColumnGroupPwdNotRequiredYes,
        AdaxesVirtualColumnGroupPwdNotRequiredNo,
        AdaxesVirtualColumnGroupReversiblePwdYes,
        AdaxesVirtualColumnGroupReversiblePwdNo,
        AdaxesVirtualColumnGroupPwdNeverExpiresYes,
        AdaxesVirtualColumnGroupPwdNeverExpiresNo,
        AdaxesVirtualColumnGroupUseAesYes,
        AdaxesVirtualColumnGroupUseAesNo,
        AdaxesVirtualColumnGroupSmartcardYes,
        AdaxesVirtualColumnGroupSmartcardNo,
        AdaxesVirtualColumnGroupTrustedForDelegationYes,
        AdaxesVirtualColumnGroupTrustedForDelegationNo,
        AdaxesVirtualColumnGroupCannotBeDelegatedYes,
        AdaxesVirtualColumnGroupCannotBeDelegatedNo,
        AdaxesVirtualColumnGroupUseDesEncryptionYes,
        AdaxesVirtualColumnGroupUseDesEncryptionNo,
        AdaxesVirtualColumnGroupKerberosNotRequiredYes,
        AdaxesVirtualColumnGroupKerberosNotRequiredNo,
        AdaxesVirtualColumnGroupPwdExpiredYes,
        AdaxesVirtualColumnGroupPwdExpiredNo,
        AdaxesVirtualColumnGroupMustChangePwdYes,
        AdaxesVirtualColumnGroupMustChangePwdNo,
        AdaxesVirtualColumnReadOnlyDomainController,
        AdaxesVirtualColumnGroupRodcNo,
        AdaxesVirtualColumnComputerType,
        /// <summary>
        /// ReadOnlyDomainController (121), DomainController (122) and WorkstationOrServer (123) are
        /// plain values, distinct from the AdaxesVirtualColumnReadOnlyDomainController column title
        /// at 118.
        /// </summary>
        ReadOnlyDomainController,
        DomainController,
        WorkstationOrServer,
        AdaxesVirtualColumnGroupType,
        AdaxesVirtualColumnGroupScope,
        AdaxesVirtualColumnSecurityGroup,
        /// <summary>
        /// No is 127 and Yes is 128. They are separate from True (503) and False (504), which are
        /// declared much later.
        /// </summary>
        No,
        Yes,
        RemoteRecipientProvisionMailbox,
        RemoteRecipientProvisionArchive,
        RemoteRecipientMigrated,
        RemoteRecipientDeprovisionMailbox,
        RemoteRecipientDeprovisionArchive,
        RemoteRecipientRoomMailbox,
        RemoteRecipientEquipmentMailbox,
        RemoteRecipientSharedMailbox,
        RemoteRecipientTeamMailbox,
        /// <summary>
        /// Display type members run from 138 here to
        /// RecipientDisplayTypeACLableSyncedTeamMailboxUser at 173, 36 values kept apart from the
        /// RecipientType run at 13 to 54.
        /// </summary>
        RecipientDisplayTypeMailboxUser,
        RecipientDisplayTypeDistributionGroup,
        RecipientDisplayTypePublicFolder,
        RecipientDisplayTypeDynamicDistributionGroup,
        RecipientDisplayTypeOrganization,
        RecipientDisplayTypePrivateDistributionList,
        RecipientDisplayTypeRemoteMailUser,
        RecipientDisplayTypeConferenceRoomMailbox,
        RecipientDisplayTypeEquipmentMailbox,
        RecipientDisplayTypeArbitrationMailbox,
        RecipientDisplayTypeMailboxPlan,
        RecipientDisplayTypeLinkedUser,
        RecipientDisplayTypeRoomList,
        RecipientDisplayTypeTeamMailboxUser,
        RecipientDisplayTypeGroupMailboxUser,
        RecipientDisplayTypeSchedulingMailbox,
        RecipientDisplayTypeACLableMailboxUser,
        RecipientDisplayTypeACLableRemoteMailUser,
        RecipientDisplayTypeSecurityDistributionGroup,
        RecipientDisplayTypeACLableTeamMailboxUser,
        RecipientDisplayTypeSyncedMailboxUser,
        RecipientDisplayTypeSyncedUDGasUDG,
        RecipientDisplayTypeSyncedUDGasContact,
        RecipientDisplayTypeSyncedPublicFolder,
        RecipientDisplayTypeSyncedDynamicDistributionGroup,
        RecipientDisplayTypeSyncedRemoteMailUser,
        RecipientDisplayTypeSyncedConferenceRoomMailbox,
        RecipientDisplayTypeSyncedEquipmentMailbox,
        RecipientDisplayTypeSyncedUSGasUDG,
        RecipientDisplayTypeSyncedUSGasContact,
        RecipientDisplayTypeSyncedTeamMailboxUser,
        RecipientDisplayTypeACLableSyncedMailboxUser,
        RecipientDisplayTypeACLableSyncedRemoteMailUser,
        RecipientDisplayTypeACLableSyncedUSGasContact,
        RecipientDisplayTypeSyncedUSGasUSG,
        RecipientDisplayTypeACLableSyncedTeamMailboxUser,
        AdaxesVirtualColumnAuthenticatorApps,
        AdaxesVirtualColumnGroupAuthenticatorAppsNoApps,
        AdaxesVirtualColumnGroupMembershipType,
        Assigned,
        RuleBased,
        AdaxesVirtualColumnGroupMembershipUpdateSchedule,
        /// <summary>
        /// Once (180) through Monthly (185) are six schedule words. The UpdateSchedule members at
        /// 277 to 292 are a separate set with their own values.
        /// </summary>
        Once,
        Minutely,
        Hourly,
        Daily,
        Weekly,
        Monthly,
        AdaxesVirtualColumnGroupMembershipUpdateDuration,
        /// <summary>
        /// Duration buckets run from LessThanSecond (187) to MoreThanHour (196), ten values.
        /// LessThanSecondLower, declared far below at 502, is a separate member.
        /// </summary>
        LessThanSecond,
        LessThanFiveSeconds,
        LessThanThirtySeconds,
        LessThanMinute,
        LessThanTwoMinutes,
        LessThanFiveMinutes,
        LessThanTenMinutes,
        LessThanThirtyMinutes,
        LessThanHour,
        MoreThanHour,
        Image,
        CsvDocument,
        PdfDocument,
        WordDocument,
        Workbook,
        ZipArchive,
        RarArchive,
        BinaryData,
        /// <summary>
        /// Null is an ordinary member with value 205. An InjectableResourceId variable can never
        /// hold null, so this member does not mean the absence of a value.
        /// </summary>
        Null,
        And,
        Or,
        Enabled,
        Disabled,
        Is,
        IsNot,
        Account,
        NeverExpires,
        IsAlreadyExpired,
        HasNotExpired,
        WillExpireInLessThan,
        WillExpireInMoreThan,
        WillExpireIn,
        WillExpire,
        Expires,
        ExpiredLessThen,
        ExpiredMoreThan,
        DayAgo,
        DaysAgo,
        Expired,
        ExpiresBefore,
        ExpiresAfter,
        On,
        NotOn,
        Before,
        After,
        IsBefore,
        IsAfter,
        IsInMoreThan,
        IsInLessThan,
        IsIn,
        WasLessThanAgo,
        WasMoreThanAgo,
        WasAgo,
        LessThanAgo,
        MoreThanAgo,
        Created,
        Modified,
        Contain,
        IsEmpty,
        EndWith,
        GreaterOrEqual,
        Greater,
        LessOrEqual,
        Less,
        NotContain,
        NotEmpty,
        NotEndWith,
        NotStartWith,
        StartWith,
        LdapFilter,
        /// <summary>
        /// AccountDisabled (257) to PacMustNotBeIncludedKerberos (276) is a twenty-member run. Two
        /// members inside it, UseDesForAccount (273) and NotRequireKerberosPreAuth (274), are
        /// distinct from UseDESForAccount (578) and NotRequireKerboresPreauth (570) near the end,
        /// because C# matches member names exactly, including case.
        /// </summary>
        AccountDisabled,
        SmartCardRequiredForLogon,
        NoPasswordRequired,
        PasswordNeverExpired,
        AccountSensitive,
        AccountTrustedAuthDelegation,
        AccountLockedOut,
        MustChangePassword,
        StorePasswordReversible,
        AccountTrustedForDelegation,
        ComputerTrustedForDelegation,
        ComputerType,
        MailboxType,
        MailEnabled,
        HomeDirectoryRequired,
        MnsLogonAccount,
        UseDesForAccount,
        NotRequireKerberosPreAuth,
        TemporaryDuplicateAccount,
        PacMustNotBeIncludedKerberos,
        /// <summary>
        /// UpdateSchedule members span 277 to 292, sixteen values in all.
        /// </summary>
        UpdateScheduleToday,
        UpdateScheduleYesterday,
        UpdateScheduleTomorrow,
        UpdateScheduleTheDayBeforeYesterday,
        UpdateScheduleTheDayAfterTomorrow,
        UpdateScheduleDaysAgo,
        UpdateScheduleInDays,
        UpdateScheduleSpecificDate,
        UpdateScheduleEveryMinute,
        UpdateScheduleEveryMinutes,
        UpdateScheduleEveryHour,
        UpdateScheduleEveryHours,
        UpdateScheduleEveryDay,
        UpdateScheduleEveryDays,
        UpdateScheduleEveryWeek,
        UpdateScheduleEveryMonth,
        /// <summary>
        /// Monday is 293 and the long day names run Monday-first up to Sunday (299).
        /// System.DayOfWeek starts at Sunday = 0, so casting DayOfWeek.Monday (1) here gives
        /// Global. Adding 292 maps Monday through Saturday correctly, but it sends Sunday (0) to
        /// 292, which is UpdateScheduleEveryMonth.
        /// </summary>
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday,
        /// <summary>
        /// The short day names repeat the Monday-first order, so each short form is its long form
        /// plus 7; for example, Wednesday is 295 and WednesdayShort is 302.
        /// </summary>
        MondayShort,
        TuesdayShort,
        WednesdayShort,
        ThursdayShort,
        FridayShort,
        SaturdayShort,
        SundayShort,
        /// <summary>
        /// DayOfMonthN equals 306 + N for N from 1 to 31; for example, DayOfMonth15 is 321 and
        /// DayOfMonth31 is 337. DayOfMonthLastDay follows at 338. The formula shifts if any member
        /// is inserted before or inside this run.
        /// </summary>
        DayOfMonth1,
        DayOfMonth2,
        DayOfMonth3,
        DayOfMonth4,
        DayOfMonth5,
        DayOfMonth6,
        DayOfMonth7,
        DayOfMonth8,
        DayOfMonth9,
        DayOfMonth10,
        DayOfMonth11,
        DayOfMonth12,
        DayOfMonth13,
        DayOfMonth14,
        DayOfMonth15,
        DayOfMonth16,
        DayOfMonth17,
        DayOfMonth18,
        DayOfMonth19,
        DayOfMonth20,
        DayOfMonth21,
        DayOfMonth22,
        DayOfMonth23,
        DayOfMonth24,
        DayOfMonth25,
        DayOfMonth26,
        DayOfMonth27,
        DayOfMonth28,
        DayOfMonth29,
        DayOfMonth30,
        DayOfMonth31,
        DayOfMonthLastDay,
        Any,
        /// <summary>
        /// PropertyNotSpecified (340) through TheOperatorNotSupportedForProperty (350) are eleven
        /// members. OperatorNotSupportedForProperty (349) and TheOperatorNotSupportedForProperty
        /// (350) are two separate values.
        /// </summary>
        PropertyNotSpecified,
        SearchByPropertyNotSupported,
        SearchByPropertyNotSupportedObjType,
        SearchByPropertyNotSupportedObjTypeAzureAD,
        SearchByPropertyNotSupportedObjTypeOnPremisesAD,
        SearchByPropertyNotSupportedAzureAD,
        SearchByPropertyNotSupportedOnPremisesAD,
        OperatorNotSpecified,
        OperatorNotSupported,
        OperatorNotSupportedForProperty,
        TheOperatorNotSupportedForProperty,
        Microsoft365,
        /// <summary>
        /// The member named System (352) is written as InjectableResourceId.System. It is a value
        /// of this enum and has nothing to do with the System namespace.
        /// </summary>
        System,
        /// <summary>
        /// LocalSecurity (353) through MailEnabledDistribution (360) are standalone values, not
        /// bitwise unions of the short scope words. For example, Global | Security is 1 | 3 = 3,
        /// which is just Security again.
        /// </summary>
        LocalSecurity,
        LocalDistribution,
        GlobalSecurity,
        GlobalDistribution,
        UniversalSecurity,
        UniversalDistribution,
        MailEnabledSecurity,
        MailEnabledDistribution,
        None,
        Remote,
        LocalUserMailbox,
        LocalSharedMailbox,
        LdapFiltersNotSupportedAzureAD,
        /// <summary>
        /// Members (366) to AllManagers (379) are fourteen values, and each Direct form sits right
        /// after its broader form; for example, MemberOf is 368 and DirectMemberOf is 369.
        /// </summary>
        Members,
        DirectMembers,
        MemberOf,
        DirectMemberOf,
        Subordinates,
        Owners,
        DirectOwners,
        PrimaryOwners,
        DirectPrimaryOwner,
        ManagedObjects,
        DirectManagedObjects,
        PrimaryManagedObjects,
        DirectPrimaryManagedObjects,
        AllManagers,
        Include,
        NotInclude,
        Server,
        Workstation,
        TheObjectTypeIsUnknown,
        ObjectNotExistTemplate,
        ObjectType,
        GroupType,
        OperatorMayWorkIncorrectlyCrossDomain,
        ActiveSyncEnabled,
        LitigationHoldEnabled,
        OwaForDevicesEnabled,
        /// <summary>
        /// From here the trailing comments give each member's computed value, first on every other
        /// member and from 408 on every member. The compiler never checks them, so inserting or
        /// removing any member above makes them wrong.
        /// </summary>
        RetentionHoldEnabled,   // 392
        UnifiedMessagingEnabled,
        Unknown,    // 394
        Private,
        Public, // 396
        HiddenMembers,
        MembershipType, // 398
        Privacy,
        AdaxesVirtualColumnDirectoryType,   // 400
        DirectoryType,
        /// <summary>
        /// OnPremisesAD (402) and AzureAD (403) are separate from OnPremisesADShort (463) and
        /// AzureADShort (464).
        /// </summary>
        OnPremisesAD,   // 402
        AzureAD,
        Multiple,   // 404
        Guest,
        DenyDelete, // 406
        DenyMove,
        /// <summary>
        /// The dotted names after the value in these trailing comments are plain text, and nothing
        /// in the enum ties a member to them.
        /// </summary>
        InstanceTypeIsWritableName, // 408: InstanceType.IsWritableName
        InstanceTypeNCAboveHeldName,  // 409: InstanceType.NCAboveHeldName
        InstanceTypeNCConstructingName, // 410: InstanceType.NCConstructingName
        InstanceTypeNCHeadName, // 411: InstanceType.NCHeadName
        InstanceTypeNCRemovingName,   // 412: InstanceType.NCRemovingName
        InstanceTypeNotInstantiatedName,  // 413: InstanceType.NotInstantiatedName
        MachineRoleBackupDomainControllerName,    // 414: Machine.Role.BackupDomainControllerName
        MachineRoleMemberServerName,              // 415: Machine.Role.MemberServerName
        MachineRoleMemberWorkstationName,         // 416: Machine.Role.MemberWorkstationName
        MachineRolePrimaryDomainControllerName,   // 417: Machine.Role.PrimaryDomainControllerName
        MachineRoleStandaloneServerName,          // 418: Machine.Role.StandaloneServerName
        MachineRoleStandaloneWorkstationName,     // 419: Machine.Role.StandaloneWorkstationName
        SystemFlagAllowMoveName,                  // 420: SystemFlag.AllowMoveName
        SystemFlagAllowRenameName,                // 421: SystemFlag.AllowRenameName
        SystemFlagCategory1Name,                  // 422: SystemFlag.Category1Name
        SystemFlagConstructedName,                // 423: SystemFlag.ConstructedName
        SystemFlagDisallowDeleteName,             // 424: SystemFlag.DisallowDeleteName
        SystemFlagDisallowMoveName,               // 425: SystemFlag.DisallowMoveName
        SystemFlagDisallowRenameName,             // 426: SystemFlag.DisallowRenameName
        SystemFlagImmediateDeleteName,            // 427: SystemFlag.ImmediateDeleteName
        SystemFlagLimitedMoveName,                // 428: SystemFlag.LimitedMoveName
        SystemFlagNTDSDomainName,                 // 429: SystemFlag.NTDSDomainName
        SystemFlagNTDSNCName,                     // 430: SystemFlag.NTDSNCName
        SystemFlagOperationalName,                // 431: SystemFlag.OperationalName
        SystemFlagRDNName,                        // 432: SystemFlag.RDNName
        SAMAccTypeAliasObjectName,                // 433: SAMAccountType.AliasObjectName
        SAMAccTypeAppBasicGroupName,              // 434: SAMAccountType.AppBasicGroupName
        SAMAccTypeAppQueryGroupName,              // 435: SAMAccountType.AppQueryGroupName
        SAMAccTypeDomainObjectName,               // 436: SAMAccountType.DomainObjectName
        SAMAccTypeGroupObjectName,                // 437: SAMAccountType.GroupObjectName
        SAMAccTypeMachineAccountName,             // 438: SAMAccountType.MachineAccountName
        SAMAccTypeNonSecurityAliasObjectName,     // 439: SAMAccountType.NonSecurityAliasObjectName
        SAMAccTypeNonSecurityGroupObjectName,     // 440: SAMAccountType.NonSecurityGroupObjectName
        SAMAccTypeTrustAccountName,               // 441: SAMAccountType.TrustAccountName
        SAMAccTypeUserObjectName,                 // 442: SAMAccountType.UserObjectName
        PartialSecretsAccount,                    // 443
        UseAesKyesForAccount,                     // 444
        PasswordHasExpired,                       // 445
        /// <summary>
        /// The approval columns run from 446 to 453. They are followed by the four states,
        /// StateApproved to StatePending, at 454 to 457 in alphabetical order.
        /// </summary>
        AdaxesVirtualColumnApprovalOperation,     // 446
        AdaxesVirtualColumnInitiator,             // 447
        AdaxesVirtualColumnApprovedBy,            // 448
        AdaxesVirtualColumnDateApproved,          // 449
        AdaxesVirtualColumnDateCancelled,         // 450
        AdaxesVirtualColumnDateDenied,            // 451
        AdaxesVirtualColumnDeniedBy,              // 452
        AdaxesVirtualColumnStatus,                // 453
        StateApproved,                            // 454
        StateCancelled,                           // 455
        StateDenied,                              // 456
        StatePending,                             // 457
        AdaxesVirtualColumnReportDelivery,        // 458
        AdaxesVirtualColumnReportFormat,          // 459
        AdaxesVirtualColumnReportName,            // 460
        AdaxesVirtualColumnReportSchedule,        // 461
        AdaxesVirtualColumnReportDocumentTitle,   // 462
        OnPremisesADShort,                        // 463
        AzureADShort,                             // 464
        ProgramFileName,                          // 465
        StartIn,                                  // 466
        ConnectClientDrivesAtLogon,               // 467
        ConnectClientPrintersAtLogon,             // 468
        DefaultToMainClientPrinter,               // 469
        EndDisconnectedSession,                   // 470
        ActiveSessionLimit,                       // 471
        IdleSessionLimit,                         // 472
        SessionLimitOrNoConnection,               // 473
        AllowReconnection,                        // 474
        EnableRemoveControl,                      // 475
        ProfilePath,                              // 476
        HomeFolder,                               // 477
        HomeFolderDrive,                          // 478
        AllowLogon,                               // 479
        DisconnectFromSession,                    // 480
        EndSession,                               // 481
        FromAnyClient,                            // 482
        FromOrigClientOnly,                       // 483
        InteractPermNeeded,                       // 484
        InteractNoPermNeeded,                     // 485
        ViewPermNeeded,                           // 486
        ViewNoPermNeeded,                         // 487
        Initial,                                  // 488
        MigrationStarted,                         // 489
        Linked,                                   // 490
        Standalone,                               // 491
        AdaxesVirtualColumnForest,                // 492
        DomainStatusOperational,                  // 493
        DomainStatusUnregistered,                 // 494
        DomainStatusInactive,                     // 495
        /// <summary>
        /// OneHour/HoursTemplate, OneMinute/MinutesTemplate and OneSecond/SecondsTemplate occupy
        /// 496 to 501 as adjacent pairs. They mirror OneDay (55) and DaysTemplate (56), which are
        /// declared far above, so the unit pairs are not one contiguous block.
        /// </summary>
        OneHour,                                  // 496
        HoursTemplate,                            // 497
        OneMinute,                                // 498
        MinutesTemplate,                          // 499
        OneSecond,                                // 500
        SecondsTemplate,                          // 501
        LessThanSecondLower,                      // 502
        /// <summary>
        /// True (503) and False (504) are ordinary members, and C# has no conversion between bool
        /// and this enum.
        /// </summary>
        True,                                     // 503
        False,                                    // 504
        AccountIsLockedOut,                       // 505
        AccountIsNotLocked,                       // 506
        /// <summary>
        /// From here to YearNext (581), all 75 member names are in ordinal alphabetical order.
        /// Adding a new name at its sorted spot renumbers every member after it, while adding one
        /// after YearNext leaves all existing values unchanged.
        /// </summary>
        AccoutOptionCanBeDeleted,                 // 507
        AccoutOptionCannotBeDelegated,            // 508
        AccoutOptionDisabled,                     // 509
        AccoutOptionEnabled,                      // 510
        AccoutOptionIsWorkstationOrServer,        // 511
        AccoutOptionKerberosPreAuthIsRequired,    // 512
        AccoutOptionKerberosPreAuthNotRequired,   // 513
        AccoutOptionMustChangePasswordAtNextLogon,// 514
        AccoutOptionNoReversiblePasswordEncryption,// 515
        AccoutOptionNoUseDesEncryptionTypes,      // 516
        AccoutOptionNotTrustedForDelegation,      // 517
        AccoutOptionNotUseAesKeys,                // 518
        AccoutOptionPasswordExpired,              // 519
        AccoutOptionPasswordExpires,              // 520
        AccoutOptionPasswordIsNotRequired,        // 521
        AccoutOptionPasswordIsRequired,           // 522
        AccoutOptionPasswordNeverExpires,         // 523
        AccoutOptionPasswordNotExpired,           // 524
        AccoutOptionReversiblePasswordEncryption, // 525
        AccoutOptionSmartcardIsNotRequired,       // 526
        AccoutOptionSmartcardIsRequired,          // 527
        AccoutOptionTrustedForDelegation,         // 528
        AccoutOptionTrustedToAuthenticateHost,    // 529
        AccoutOptionUseAesKeys,                   // 530
        AccoutOptionUseDesEncryptionTypes,        // 531
        AdaxesViolationsMustChangePassword,       // 532
        /// <summary>
        /// These Group No/Yes members put No before Yes, unlike the virtual column pairs at 74 to
        /// 117. They are also distinct values from the shorter names above; for example,
        /// AdaxesVirtualColumnGroupPasswordNeverExpiresNo is 541, while
        /// AdaxesVirtualColumnGroupPwdNeverExpiresNo is 101.
        /// </summary>
        AdaxesVirtualColumnGroupAccountLockedOutNo,// 533
        AdaxesVirtualColumnGroupAccountLockedOutYes,// 534
        AdaxesVirtualColumnGroupKerberosPreAuthNotRequiredNo,// 535
        AdaxesVirtualColumnGroupKerberosPreAuthNotRequiredYes,// 536
        AdaxesVirtualColumnGroupMustChangePasswordNo,// 537
        AdaxesVirtualColumnGroupMustChangePasswordYes,// 538
        AdaxesVirtualColumnGroupPasswordExpiredNo,// 539
        AdaxesVirtualColumnGroupPasswordExpiredYes,// 540
        AdaxesVirtualColumnGroupPasswordNeverExpiresNo,// 541
        AdaxesVirtualColumnGroupPasswordNeverExpiresYes,// 542
        AdaxesVirtualColumnGroupPasswordNotRequiredNo,// 543
        AdaxesVirtualColumnGroupPasswordNotRequiredYes,// 544
        AdaxesVirtualColumnGroupReadOnlyDomainControllerNo,// 545
        AdaxesVirtualColumnGroupReadOnlyDomainControllerYes,// 546
        AdaxesVirtualColumnGroupReversiblePasswordNo,// 547
        AdaxesVirtualColumnGroupReversiblePasswordYes,// 548
        AdaxesVirtualColumnGroupSmartcardRequiredNo,// 549
        AdaxesVirtualColumnGroupSmartcardRequiredYes,// 550
        AdaxesVirtualColumnGroupTypeAndScope,     // 551
        AdaxesVirtualColumnGroupUseDesEncryptionTypesNo,// 552
        AdaxesVirtualColumnGroupUseDesEncryptionTypesYes,// 553
        AlreadyExpired,                           // 554
        /// <summary>
        /// ColumnValueGroupRODCNo (555) and ColumnValueGroupRODCYes (556) are separate from
        /// AdaxesVirtualColumnGroupRodcNo (119) and from the ReadOnlyDomainController No/Yes pair
        /// at 545 and 546.
        /// </summary>
        ColumnValueGroupRODCNo,                   // 555
        ColumnValueGroupRODCYes,                  // 556
        DuringTheLastDays,                        // 557
        ExpiredDuringThe,                         // 558
        ExpiredMoreThanDaysAgo1,                  // 559
        ExpiredMoreThanDaysAgo2,                  // 560
        GroupOthers,                              // 561
        IsNotSet,                                 // 562
        IsSet,                                    // 563
        LastWeek,                                 // 564
        MemberComputer,                           // 565
        MonthNext,                                // 566
        MoreThanDaysAgo,                          // 567
        NormalAccount,                            // 568
        NotExpired,                               // 569
        NotRequireKerboresPreauth,                // 570
        OtherYear,                                // 571
        OtherYearNext,                            // 572
        SameWeek,                                 // 573
        SameWeekNext,                             // 574
        ServerTrustAccount,                       // 575
        ThisMonth,                                // 576
        ThisYear,                                 // 577
        UseDESForAccount,                         // 578
        WillExpireWithin,                         // 579
        WorkstationTrustAccount,                  // 580
        /// <summary>
        /// YearNext (581) is the highest value, so there are 582 members. Casting 582 or more still
        /// compiles and runs but names no member, and Enum.IsDefined returns false for such a
        /// value.
        /// </summary>
        YearNext                                  // 581
    }
}
