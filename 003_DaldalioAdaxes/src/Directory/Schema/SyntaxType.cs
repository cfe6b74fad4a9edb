namespace Daldalio.Adaxes.Directory.Schema
{
   /// <summary>
   /// Attribute syntaxes. Bits 8 to 15 of a value name its base syntax (see
   /// <see cref="SyntaxTypeExtensions.GetBaseSyntax"/>); a derived syntax keeps the high byte of its
   /// base and numbers itself in the low byte.
   /// </summary>
   public enum SyntaxType
   {
      Unknown = 0x0000,

      Binary = 0x0100,
      Image = 0x0101,
      Guid = 0x0102,
      LogonHours = 0x0103,
      UnicodePwd = 0x0104,

      Boolean = 0x0200,

      DateTime = 0x0300,

      DN = 0x0400,
      SystemDN = 0x0401,
      MailboxDatabaseDN = 0x0402,
      DistinguishedName = 0x0403,

      String = 0x0500,
      CaseExactString = 0x0501,
      PrintableString = 0x0502,
      NumericString = 0x0503,
      StringPassword = 0x0504,
      Phone = 0x0505,
      Email = 0x0506,
      Country = 0x0507,
      Username = 0x0508,
      SamAccountName = 0x0509,
      M365Licenses = 0x050A,
      MembershipRules = 0x050B,
      RecurrencePattern = 0x050C,
      LogonWorkstations = 0x050D,
      UserParameters = 0x050E,
      SidSddl = 0x050F,
      ObjectClassPath = 0x0510,

      Int32 = 0x0600,
      Int32QuantifiedSize = 0x0601,
      Int32PeriodSecondsAsDays = 0x0602,
      Int32PeriodDaysAsDays = 0x0603,
      Int32PeriodDays = 0x0604,
      UserAccountControl = 0x0605,
      GroupType = 0x0606,
      ExchangeRecipientDisplayType = 0x0607,
      AzureADGroupType = 0x0608,
      GroupVisibility = 0x0609,
      InstanceType = 0x060A,
      MachineRole = 0x060B,
      SystemFlags = 0x060C,
      SupportedEncryptionTypes = 0x060D,
      SamAccountType = 0x060E,
      UserAccountControlComputed = 0x060F,
      DirectoryType = 0x0610,
      MembershipType = 0x0611,
      DelegatedMsaState = 0x0612,
      ApprovalRequestState = 0x0613,

      Int64 = 0x0700,
      Int64QuantifiedSize = 0x0701,
      Timestamp = 0x0702,
      AccountExpires = 0x0703,
      ExchangeRecipientTypeDetails = 0x0704,
      ExchangeRemoteRecipientType = 0x0705,

      DNWithString = 0x0800,

      DNWithBinary = 0x0900,

      SecurityDescriptor = 0x0A00,

      Sid = 0x0B00,

      // A URL string (string group, after ObjectClassPath).
      Url = 0x0511,
   }
}
