/*
 * Wrappers for Exchange PowerShell cmdlets, plus a typed property set for move request statistics.
 * Each command class keeps its settings in fields until the caller runs it. Its
 * AddPSCommandParameters calls the base class first, then adds only the parameters whose settings
 * are present. Its ProcessResult receives the objects the cmdlet returned. The property set stores
 * every value in the inherited Properties collection under a name constant, so the constructor's
 * registrations and the typed accessors must use the same keys.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;
using PSProperty = Daldalio.Adaxes.Adsi.PowerShell.PSProperty;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Extends the base request statistics set with fourteen more named properties. Each is
	/// registered once in the constructor with the converter that suits its type, then reached
	/// through typed get/set accessors keyed by the same constant.
	/// </summary>
	class MoveRequestStatisticsPropertySet : RequestStatisticsPropertySet
	{
		#region Constants
		#region Exchange 2013 extended properties

		/// <summary>
		/// Each constant is both the dictionary key and the PSProperty name; the constructor and
		/// the matching accessor must share it, or the accessor's lookup will not find the
		/// registered entry.
		/// </summary>
		private const string TargetVersionName = "TargetVersion";

		private const string TargetDatabaseName = "TargetDatabase";

		private const string TargetServerName = "TargetServer";

		private const string SourceArchiveVersionName = "SourceArchiveVersion";

		private const string SourceArchiveDatabaseName = "SourceArchiveDatabase";

		private const string SourceArchiveServerName = "SourceArchiveServer";

		private const string TargetArchiveVersionName = "TargetArchiveVersion";

		private const string TargetArchiveDatabaseName = "TargetArchiveDatabase";

		private const string TargetArchiveServerName = "TargetArchiveServer";

		private const string RemoteHostNameName = "RemoteHostName";

		private const string TotalMailboxSizeName = "TotalMailboxSize";

		private const string TotalMailboxItemCountName = "TotalMailboxItemCount";

		private const string TotalArchiveSizeName = "TotalArchiveSize";

		private const string TotalArchiveItemCountName = "TotalArchiveItemCount";

		#endregion
		#endregion // Constants

		/// <summary>
		/// Every accessor below indexes Properties directly, so each of these entries must be
		/// registered here before any accessor is used.
		/// </summary>
		public MoveRequestStatisticsPropertySet()
		{
			this.Properties.Add(TargetVersionName, new PSProperty(TargetVersionName, StringPSPropertyConverter.Instance));
			this.Properties.Add(TargetDatabaseName, new PSProperty(TargetDatabaseName, StringPSPropertyConverter.Instance));
			// Server entries use the one-argument PSProperty constructor, so no converter is
			// passed, while the version and database entries go through StringPSPropertyConverter;
			// all of them are still read back with GetValueAs<string>.
			this.Properties.Add(TargetServerName, new PSProperty(TargetServerName));

			this.Properties.Add(SourceArchiveVersionName, new PSProperty(SourceArchiveVersionName, StringPSPropertyConverter.Instance));
			this.Properties.Add(SourceArchiveDatabaseName, new PSProperty(SourceArchiveDatabaseName, StringPSPropertyConverter.Instance));
			this.Properties.Add(SourceArchiveServerName, new PSProperty(SourceArchiveServerName));
			this.Properties.Add(TargetArchiveVersionName, new PSProperty(TargetArchiveVersionName, StringPSPropertyConverter.Instance));
			this.Properties.Add(TargetArchiveDatabaseName, new PSProperty(TargetArchiveDatabaseName, StringPSPropertyConverter.Instance));
			this.Properties.Add(TargetArchiveServerName, new PSProperty(TargetArchiveServerName));

			this.Properties.Add(RemoteHostNameName, new PSProperty(RemoteHostNameName));

			// Sizes use the byte-quantified converter and item counts use the Int64 converter;
			// their accessors expose nullable types, so an absent value can be represented without
			// a default number.
			this.Properties.Add(TotalMailboxSizeName, new PSProperty(TotalMailboxSizeName, ByteQuantifiedSizePSPropertyConverter.Instance));
			this.Properties.Add(TotalMailboxItemCountName, new PSProperty(TotalMailboxItemCountName, PrimitivesPSPropertyConverter.Int64Converter));

			this.Properties.Add(TotalArchiveSizeName, new PSProperty(TotalArchiveSizeName, ByteQuantifiedSizePSPropertyConverter.Instance));
			this.Properties.Add(TotalArchiveItemCountName, new PSProperty(TotalArchiveItemCountName, PrimitivesPSPropertyConverter.Int64Converter));
		}

		#region Exchange 2013 extended properties

		public string TargetVersion
		{
			// Reading goes through GetValueAs for a typed result, while writing assigns the raw
			// value to the property's Value with no conversion here.
			get { return this.Properties[TargetVersionName].GetValueAs<string>(); }
			set { this.Properties[TargetVersionName].Value = value; }
		}

		public string TargetDatabase
		{
			get { return this.Properties[TargetDatabaseName].GetValueAs<string>(); }
			set { this.Properties[TargetDatabaseName].Value = value; }
		}

		public string TargetServer
		{
			get { return this.Properties[TargetServerName].GetValueAs<string>(); }
			set { this.Properties[TargetServerName].Value = value; }
		}

		public string SourceArchiveVersion
		{
			get { return this.Properties[SourceArchiveVersionName].GetValueAs<string>(); }
			set { this.Properties[SourceArchiveVersionName].Value = value; }
		}

		public string SourceArchiveDatabase
		{
			get { return this.Properties[SourceArchiveDatabaseName].GetValueAs<string>(); }
			set { this.Properties[SourceArchiveDatabaseName].Value = value; }
		}

		public string SourceArchiveServer
		{
			get { return this.Properties[SourceArchiveServerName].GetValueAs<string>(); }
			set { this.Properties[SourceArchiveServerName].Value = value; }
		}

		public string TargetArchiveVersion
		{
			get { return this.Properties[TargetArchiveVersionName].GetValueAs<string>(); }
			set { this.Properties[TargetArchiveVersionName].Value = value; }
		}

		public string TargetArchiveDatabase
		{
			get { return this.Properties[TargetArchiveDatabaseName].GetValueAs<string>(); }
			set { this.Properties[TargetArchiveDatabaseName].Value = value; }
		}

		public string TargetArchiveServer
		{
			get { return this.Properties[TargetArchiveServerName].GetValueAs<string>(); }
			set { this.Properties[TargetArchiveServerName].Value = value; }
		}

		public string RemoteHostName
		{
			get { return this.Properties[RemoteHostNameName].GetValueAs<string>(); }
			set { this.Properties[RemoteHostNameName].Value = value; }
		}

		public ByteQuantifiedSize? TotalMailboxSize
		{
			// Read as a nullable ByteQuantifiedSize to match the converter registered for this
			// name in the constructor.
			get { return this.Properties[TotalMailboxSizeName].GetValueAs<ByteQuantifiedSize?>(); }
			set { this.Properties[TotalMailboxSizeName].Value = value; }
		}

		public long? TotalMailboxItemCount
		{
			// Read as long? to match the Int64 converter registered for this entry.
			get { return this.Properties[TotalMailboxItemCountName].GetValueAs<long?>(); }
			set { this.Properties[TotalMailboxItemCountName].Value = value; }
		}

		public ByteQuantifiedSize? TotalArchiveSize
		{
			get { return this.Properties[TotalArchiveSizeName].GetValueAs<ByteQuantifiedSize?>(); }
			set { this.Properties[TotalArchiveSizeName].Value = value; }
		}

		public long? TotalArchiveItemCount
		{
			get { return this.Properties[TotalArchiveItemCountName].GetValueAs<long?>(); }
			set { this.Properties[TotalArchiveItemCountName].Value = value; }
		}

		#endregion
	}

  /// <summary>
  /// The attribute names "Type", the same parameter that AddPSCommandParameters adds only when
  /// Security is true.
  /// </summary>
  [ExchangeOnlineCmdlet(CheckRoleWithParameters = new string[]{"Type"})]
	class NewDistributionGroupCommand : DomainControllerPowerShellCommand
	{
    public const string CmdletName = "New-DistributionGroup";

    #region Fields

    // When true, the command passes Type=Security; when false, no Type parameter is sent at all.
    private bool security;

    private MailEnabledGroupPropertySet propertySet;

    private MailEnabledGroupPropertySet resultPropertySet;

    #endregion // Fields

    #region Overrides and related

    public override string Name
    {
      get { return CmdletName; }
    }

    // Parameters are added in this order: base parameters, the optional Type, then whatever the
    // property set emits. Because PropertySet is created lazily, an untouched set still yields a
    // valid call.
    protected override void AddPSCommandParameters(PSCommand psCommand)
    {
      base.AddPSCommandParameters(psCommand);

      if (this.Security)
			{
        psCommand.AddParameter("Type", "Security");
			}

			PropertySet.ToPSCommandParameters(psCommand);
    }

    // Only the first returned object is used. A null or empty list leaves resultPropertySet as it
    // was, which is null unless it was set earlier. Otherwise a fresh set is built, so no values
    // carry over from any earlier one.
    public override void ProcessResult(IList<PSObject> results)
    {
      if (results.IsNullOrEmpty())
      {
        return;
      }

      resultPropertySet = new MailEnabledGroupPropertySet();
      resultPropertySet.LoadFromPSObject(results[0]);
    }

    #endregion Overrides and related

    #region Properties

    public bool Security
    {
      get { return security; }
      set { security = value; }
    }

		// Created on first access and never replaced, so callers configure the returned instance
		// itself rather than assigning a new one.
		public MailEnabledGroupPropertySet PropertySet
		{
			get { return propertySet ?? (propertySet = new MailEnabledGroupPropertySet()); }
		}

    // Stays null until ProcessResult loads a returned object, unless a caller assigns it.
    public MailEnabledGroupPropertySet ResultPropertySet
    {
      get { return resultPropertySet; }
      set { resultPropertySet = value; }
    }

    #endregion Properties
  }

  /// <summary>
  /// Builds a New-Mailbox call from its fields and, after execution, captures
  /// ExternalDirectoryObjectId from the first returned object.
  /// </summary>
  [ExchangeOnlineCmdlet]
  class NewMailboxCommand : DomainControllerPowerShellCommand
  {
    public const string CmdletName = "New-Mailbox";

    #region Fields

    private string accountName;

    private string userPrincipalName;

    private string alias;

    private string linkedMasterAccount;

    private string linkedDomainController;

    private PSCredential linkedCredential;

    private string organizationalUnit;

    private string addressBookPolicy;

    private string database;

    private bool room;

    private bool equipment;

    private System.Security.SecureString roomMailboxPassword;

    private string externalDirectoryObjectId;

    #endregion // Fields

    #region Overrides and related

    public override string Name
    {
      get { return CmdletName; }
    }

    protected override void AddPSCommandParameters(PSCommand psCommand)
    {
      base.AddPSCommandParameters(psCommand);

      // Name is always passed, even when AccountName is null or empty; every later parameter is
      // optional.
      psCommand.AddParameter("Name", AccountName);

      if (!string.IsNullOrEmpty(UserPrincipalName))
      {
        psCommand.AddParameter("UserPrincipalName", UserPrincipalName);
      }

      if (!string.IsNullOrEmpty(LinkedMasterAccount))
      {
        psCommand.AddParameter("LinkedMasterAccount", LinkedMasterAccount);
      }

      if (!string.IsNullOrEmpty(LinkedDomainController))
      {
        psCommand.AddParameter("LinkedDomainController", LinkedDomainController);
      }

      if (LinkedCredential != null)
      {
        psCommand.AddParameter("LinkedCredential", LinkedCredential);
      }

      if (!string.IsNullOrEmpty(Alias))
      {
        psCommand.AddParameter("Alias", Alias);
      }

      // OrganizationalUnit and AddressBookPolicy are checked only for null, so an empty string is
      // still sent. The other string parameters skip empty values as well as null ones.
      if (OrganizationalUnit != null)
      {
        psCommand.AddParameter("OrganizationalUnit", OrganizationalUnit);
      }

      if (AddressBookPolicy != null)
      {
        psCommand.AddParameter("AddressBookPolicy", AddressBookPolicy);
      }

      if (!string.IsNullOrEmpty(Database))
      {
        psCommand.AddParameter("Database", Database);
      }

      // Room wins over Equipment: if both flags are true, only the Room switch is added. Either
      // way, the resource account parameters follow.
      if (room)
      {
        psCommand.AddParameter("Room");
        AddResourceMailboxAccountParameters(psCommand);
      }
      else if (equipment)
      {
        psCommand.AddParameter("Equipment");
        AddResourceMailboxAccountParameters(psCommand);
      }
    }

    public override void ProcessResult(IList<PSObject> results)
    {
      if (results.IsNullOrEmpty())
      {
        return;
      }

      // Each null-conditional step yields null for a null first object, a missing property, or a
      // null value. The "as string" cast also yields null for a non-string value, so the property
      // ends up null rather than throwing.
      externalDirectoryObjectId = results[0]?.Properties?["ExternalDirectoryObjectId"]?.Value as string;
    }

    #endregion Overrides and related

    #region Properties

    public string AccountName
    {
      get { return accountName; }
      set { accountName = value; }
    }

    public string UserPrincipalName
    {
      get { return userPrincipalName; }
      set { userPrincipalName = value; }
    }

    public string Alias
    {
      get { return alias; }
      set { alias = value; }
    }

    public string LinkedMasterAccount
    {
      get { return linkedMasterAccount; }
      set { linkedMasterAccount = value; }
    }

    public string LinkedDomainController
    {
      get { return linkedDomainController; }
      set { linkedDomainController = value; }
    }

    public PSCredential LinkedCredential
    {
      get { return linkedCredential; }
      set { linkedCredential = value; }
    }

    public string OrganizationalUnit
    {
      get { return organizationalUnit; }
      set { organizationalUnit = value; }
    }

    public string AddressBookPolicy
    {
      get { return addressBookPolicy; }
      set { addressBookPolicy = value; }
    }

    public string Database
    {
      get {return database;}
      set {database = value;}
    }

    public bool Room
    {
      get { return room; }
      set
      {
        room = value;
      }
    }

    public bool Equipment
    {
      get { return equipment; }
      set
      {
        equipment = value;
      }
    }

    public System.Security.SecureString RoomMailboxPassword
    {
      get { return roomMailboxPassword; }
      set { roomMailboxPassword = value; }
    }

    /// <summary>
    /// Read-only; its only writer is ProcessResult, so it is null before a successful run.
    /// </summary>
    public string ExternalDirectoryObjectId
    {
      get { return externalDirectoryObjectId; }
    }

    #endregion Properties

    #region Auxiliary methods

    /// <summary>
    /// Shared by the room and equipment branches, so an equipment mailbox with a password also gets
    /// both the enable flag and RoomMailboxPassword.
    /// </summary>
    private void AddResourceMailboxAccountParameters(PSCommand psCommand)
    {
      // Setting a value for RoomMailboxPassword parameter enables the room
      // mailbox account, otherwise - if no value is provided - the mailbox
      // account is disabled.
      if (RoomMailboxPassword != null)
      {
        psCommand.AddParameter("EnableRoomMailboxAccount", true);
        psCommand.AddParameter("RoomMailboxPassword", RoomMailboxPassword);
      }
    }

    #endregion
  }

  /// <summary>
  /// Wraps New-MailboxExportRequest. It always sends mailbox, request name and file path, adds item
  /// limits only when they are nonzero, and ignores the cmdlet's output.
  /// </summary>
  class NewMailboxExportRequestCommand : MailboxExportBaseCommand
  {
    #region Consts

    /// <summary>
    /// Any item limit above this value makes the command also send AcceptLargeDataLoss. For
    /// example, BadItemLimit 51 adds the switch, while 50 does not.
    /// </summary>
    private const int AcceptLargeDataLossLimit = 50;

    #endregion Consts

    #region Fields

    private string mailbox;

    private string requestName;

    private string filePath;

    private int badItemLimit;

    private int largeItemLimit;
    #endregion Fields

    #region Overrides and related

    public override string Name
    {
      get { return "New-MailboxExportRequest"; }
    }

    protected override void AddPSCommandParameters(PSCommand psCommand)
    {
      base.AddPSCommandParameters(psCommand);

      // These three are added unconditionally, so unset fields are passed as null values.
      psCommand.AddParameter("Mailbox", mailbox);
      psCommand.AddParameter("Name", requestName);
      psCommand.AddParameter("FilePath", filePath);

      // The switch is set if either limit exceeds the threshold. With BadItemLimit 10 and
      // LargeItemLimit 60, both limits are sent plus AcceptLargeDataLoss. A zero limit is not sent
      // at all, and a negative one is sent but never triggers the switch.
      bool acceptLargeDataLoss = false;

      if (badItemLimit != 0)
      {
        psCommand.AddParameter("BadItemLimit", badItemLimit);
        if (badItemLimit > AcceptLargeDataLossLimit)
        {
          acceptLargeDataLoss = true;
        }
      }

      if (largeItemLimit != 0)
      {
        psCommand.AddParameter("LargeItemLimit", largeItemLimit);
        if (largeItemLimit > AcceptLargeDataLossLimit)
        {
          acceptLargeDataLoss = true;
        }
      }

      if (acceptLargeDataLoss)
      {
        psCommand.AddParameter("AcceptLargeDataLoss");
      }
    }

    /// <summary>
    /// The cmdlet's output is not read; nothing is kept after execution.
    /// </summary>
    public override void ProcessResult(IList<PSObject> results)
    {
    }

    #endregion Override and related

    #region Properties

    public string Mailbox
    {
      get { return mailbox; }
      set { mailbox = value; }
    }

    public string RequestName
    {
      get { return requestName; }
      set { requestName = value; }
    }

    public string FilePath
    {
      get { return filePath; }
      set { filePath = value; }
    }

    public int BadItemLimit
    {
      get { return badItemLimit; }
      set { badItemLimit = value; }
    }

    public int LargeItemLimit
    {
      get { return largeItemLimit; }
      set { largeItemLimit = value; }
    }

    #endregion Properies
  }

  /// <summary>
  /// Wraps New-MoveRequest on top of the identity-based command. It emits switches and values only
  /// when they are set, applies the same large-data-loss threshold as the export command, and
  /// converts a network credential into a PSCredential.
  /// </summary>
  [ExchangeOnlineCmdlet]
  class NewMoveRequestCommand : IdentityPowerShellCommand
  {
    public const string CmdletName = "New-MoveRequest";

    #region Consts

    /// <summary>
    /// Same rule as the export command: a limit above 50 adds AcceptLargeDataLoss.
    /// </summary>
    private const int AcceptLargeDataLossLimit = 50;

    #endregion Consts

    #region Fields

    private bool archiveOnly;

    private string archiveTargetDatabase;

    private bool primaryOnly;

    private string targetDatabase;

    private int badItemLimit;

    private int largeItemLimit;

    private bool remote;

    private bool outBound;

    private string remoteHostName;

    private string targetDeliveryDomain;

    private string remoteTargetDatabase;

    private System.Net.NetworkCredential remoteCredential;

    #endregion Fields

    #region Overrides and related

    public override string Name
    {
      get { return CmdletName; }
    }

    /// <summary>
    /// Results are ignored, so the command exposes nothing from the created request.
    /// </summary>
    public override void ProcessResult(IList<PSObject> results)
    {
    }

    protected override void AddPSCommandParameters(PSCommand psCommand)
    {
      base.AddPSCommandParameters(psCommand);

      if (this.archiveOnly)
      {
        psCommand.AddParameter("ArchiveOnly");
      }

      if (!string.IsNullOrEmpty(this.archiveTargetDatabase))
      {
        psCommand.AddParameter("ArchiveTargetDatabase", this.archiveTargetDatabase);
      }

      if (this.primaryOnly)
      {
        psCommand.AddParameter("PrimaryOnly");
      }

      if (!string.IsNullOrEmpty(this.targetDatabase))
      {
        psCommand.AddParameter("TargetDatabase", this.targetDatabase);
      }

      // Example: BadItemLimit 0 and LargeItemLimit 75 send only LargeItemLimit 75 and then the
      // AcceptLargeDataLoss switch.
      bool acceptLargeDataLoss = false;

      if (this.badItemLimit != 0)
      {
        psCommand.AddParameter("BadItemLimit", this.badItemLimit);
        if (this.badItemLimit > AcceptLargeDataLossLimit)
        {
          acceptLargeDataLoss = true;
        }
      }

      if (this.largeItemLimit != 0)
      {
        psCommand.AddParameter("LargeItemLimit", this.largeItemLimit);
        if (this.largeItemLimit > AcceptLargeDataLossLimit)
        {
          acceptLargeDataLoss = true;
        }
      }

      if (acceptLargeDataLoss)
      {
        psCommand.AddParameter("AcceptLargeDataLoss");
      }

      // Each remote setting is checked on its own: the two switches are added when true, and the
      // string values only when they are non-empty.
      if (this.remote)
      {
        psCommand.AddParameter("Remote");
      }

      if (this.outBound)
      {
        psCommand.AddParameter("OutBound");
      }

      if (!string.IsNullOrEmpty(this.remoteHostName))
      {
        psCommand.AddParameter("RemoteHostName", this.remoteHostName);
      }

      if (!string.IsNullOrEmpty(this.targetDeliveryDomain))
      {
        psCommand.AddParameter("TargetDeliveryDomain", this.targetDeliveryDomain);
      }

      if (!string.IsNullOrEmpty(this.remoteTargetDatabase))
      {
        psCommand.AddParameter("RemoteTargetDatabase", this.remoteTargetDatabase);
      }

      // A credential is sent only when one was given. Its user name comes from
      // NetworkCredentialHelper, and its plain-text password is copied into a new SecureString,
      // because the cmdlet parameter takes a PSCredential.
      if (this.remoteCredential != null)
      {
        string userName = NetworkCredentialHelper.ExtractUserName(this.remoteCredential);
        var securePassword = new System.Security.SecureString();
        string plainTextPassword = this.remoteCredential.Password;
        /*
         * According to the MS documentation for the SecureString.AppendChar:
         * "Method conserves memory in cases where you must construct a string one character at a time."
         * Recommended approach exactly coincides with the scenario of our task.
         */
        foreach (var ch in plainTextPassword)
        {
          securePassword.AppendChar(ch);
        }

        // The PSCredential is built from the extracted user name and the SecureString filled
        // above.
        psCommand.AddParameter("RemoteCredential", new PSCredential(userName, securePassword));
      }
    }
    #endregion Overrides and related

    #region Properties

    public bool ArchiveOnly
    {
      get { return archiveOnly; }
      set { archiveOnly = value; }
    }

    public string ArchiveTargetDatabase
    {
      get { return archiveTargetDatabase; }
      set { archiveTargetDatabase = value; }
    }

    public bool PrimaryOnly
    {
      get { return primaryOnly; }
      set { primaryOnly = value; }
    }

    public string TargetDatabase
    {
      get { return targetDatabase; }
      set { targetDatabase = value; }
    }

    public int BadItemLimit
    {
      get { return badItemLimit; }
      set { badItemLimit = value; }
    }

    public int LargeItemLimit
    {
      get { return largeItemLimit; }
      set { largeItemLimit = value; }
    }

    public bool Remote
    {
      get { return remote; }
      set { remote = value; }
    }

    public bool OutBound
    {
      get { return outBound; }
      set { outBound = value; }
    }

    public string RemoteHostName
    {
      get { return remoteHostName; }
      set { remoteHostName = value; }
    }

    public string TargetDeliveryDomain
    {
      get { return targetDeliveryDomain; }
      set { targetDeliveryDomain = value; }
    }

    public string RemoteTargetDatabase
    {
      get { return remoteTargetDatabase; }
      set { remoteTargetDatabase = value; }
    }

    /// <summary>
    /// Stored in plain NetworkCredential form; it becomes a PSCredential only when the parameters
    /// are built.
    /// </summary>
    public System.Net.NetworkCredential RemoteCredential
    {
      get { return remoteCredential; }
      set { remoteCredential = value; }
    }
    #endregion Properties
  }
}
