using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;

namespace Daldalio.Adaxes.Interop
{
/// <summary>Contains flags to specify which domain or domain controller to return.</summary>
[Flags]
enum LookupDCFlags
{
  /// <summary>Forces a domain controller lookup even if a domain controller for the domain exists in the cache. The domain argument must not be NULL when this flag is used.</summary>
  ForceRediscovery = 0x00000001,
  /// <summary>Specifies that the DS is being requested.</summary>
  DirectoryServiceRequired = 0x00000010,
  /// <summary>Specifies that a GC that supports the DS is being requested.</summary>
  DirectoryServicePreferred = 0x00000020,
  /// <summary>Specifies that a GC must be found.</summary>
  GCServerRequired = 0x00000040,
  /// <summary>Specifies that the method fails if a primary domain controller is not available.</summary>
  PdcRequired = 0x00000080,
  /// <summary>Specifies that the transport should return only background domain controllers.</summary>
  BackgroundOnly = 0x00000100,
  /// <summary>Specifies that a domain controller must be returned that is running DNS services.</summary>
  IPRequired = 0x00000200,
  /// <summary>Specifies that a domain controller must be returned that is running Kerberos Distribution Center (KDC) services.</summary>
  KdcRequired = 0x00000400,
  /// <summary>Specifies that a domain controller must be returned that is running timeservices.</summary>
  TimeservRequired = 0x00000800,
  /// <summary>Specifies that a writable domain controller, which hosts a container or an organization unit, must be returned.</summary>
  WritableRequired = 0x00001000,
  /// <summary>Specifies that a timeserv domain controller, which is running the Windows Time service, must be returned.</summary>
  GoodTimeservPreferred = 0x00002000,
  /// <summary>Specifies that the method should exclude the current machine when it is a domain controller.</summary>
  AvoidSelf = 0x00004000,
  /// <summary>Specifies that the method returns a standard LDAP connection.</summary>
  OnlyLdapNeeded = 0x00008000,
  /// <summary>Indicates that the Domain parameter is treated as a NetBIOS domain name.</summary>
  IsFlatName = 0x00010000,
  /// <summary>Indicates that the Domain parameter is treated as a DNS domain name.</summary>
  IsDnsName = 0x00020000,
  /// <summary>Enables sites to be considered for site-coverage.</summary>
  TryNextClosestSite = 0x00040000,
  /// <summary>Specifies that a domain controller must be returned that is running at least Windows Server 2003.</summary>
  DirectoryService6Required = 0x00080000,
  /// <summary>Specifies a domain controller is required that supports the Active Directory web services.</summary>
  WebServiceRequired = 0x00100000,

  // only valid on return
  /// <summary>Returns the DNS name of the Domain in Domain Controller Info.</summary>
  ReturnDnsName = 0x40000000,  // DNS name of the Domain in struct
  /// <summary>Returns the flat name of the Domain in Domain Controller Info.</summary>
  ReturnFlatName = unchecked((int)0x80000000),  // Flat name of the Domain in struct
}

/// <summary>
///     Action operation state.
/// </summary>
[ComVisible(true)]
public enum OPERATION_STATE_ENUM
{
  /// <summary>
  /// Values are implicit and count up from zero, so inserting a state anywhere but the end
  /// renumbers every later state as COM clients see it.
  /// </summary>
  OPERATION_STATE_READY = 0,
  OPERATION_STATE_PROCESSING,
  OPERATION_STATE_SUSPENDED,
  OPERATION_STATE_WAITING,
  OPERATION_STATE_COMPLETED,
  OPERATION_STATE_FAILED_NO_CONTINUE,
  OPERATION_STATE_FAILED_CAN_CONTINUE,
  OPERATION_STATE_CANCELED = 7
};
}

namespace Daldalio.Adaxes.Interop.Adsi
{
/// <summary>
///     Policy type.
/// </summary>
[ComVisible(true)]
public enum ADM_LYNCPOLICY_ENUM
{
  /// <summary>
  /// Members after NONE are numbered implicitly from 1 in declaration order; new policy types
  /// belong at the end to keep existing numbers.
  /// </summary>
  ADM_LYNCPOLICY_NONE = 0,
  ADM_LYNCPOLICY_CONFERENCING,
  ADM_LYNCPOLICY_CLIENTVERSION,
  ADM_LYNCPOLICY_PIN,
  ADM_LYNCPOLICY_EXTERNALACCESS,
  ADM_LYNCPOLICY_ARCHIVING,
  ADM_LYNCPOLICY_LOCATION,
  ADM_LYNCPOLICY_MOBILITY,
  ADM_LYNCPOLICY_PERSISTENTCHAT,
  ADM_LYNCPOLICY_CLIENT,
  ADM_LYNCPOLICY_VOICE,
  ADM_LYNCPOLICY_DIALPLAN
}

/// <summary>
///     Telephony mode on Lync clients.
/// </summary>
[ComVisible(true), Flags]
public enum ADM_LYNCTELEPHONYMODE_ENUM
{
  /// <summary>
  /// Despite the Flags attribute these are sequential values, not bits: ENTVOICE (3) equals
  /// AVDISABLED | PC2PC, so compare with equality rather than HasFlag.
  /// </summary>
  ADM_LYNCTELEPHONYMODE_NONE = 0,
  ADM_LYNCTELEPHONYMODE_AVDISABLED = 1,
  ADM_LYNCTELEPHONYMODE_PC2PC = 2,
  ADM_LYNCTELEPHONYMODE_ENTVOICE = 3,
  ADM_LYNCTELEPHONYMODE_REMOTECALLCONTROL = 4,
  ADM_LYNCTELEPHONYMODE_REMOTECALLCONTROLONLY = 5
}

/// <summary>
///     Service object status.
/// </summary>
[ComVisible(true)]
public enum ADM_SERVICE_STATUS_ENUM
{
  /// <summary>
  /// Numbered implicitly 0 to 5; callers that persist or compare the raw number depend on this
  /// order.
  /// </summary>
  ADM_SERVICE_STATUS_UNAVAILABLE = 0,
  ADM_SERVICE_STATUS_INITIALIZING,
  ADM_SERVICE_STATUS_AVAILABLE,
  ADM_SERVICE_STATUS_SHUTINGDOWN,
  ADM_SERVICE_STATUS_REPLICATING,
  ADM_SERVICE_STATUS_WAITINGAUTH,
};

/// <summary>
///     Service notice type.
/// </summary>
[ComVisible(true)]
public enum ADM_SERVICENOTICETYPE_ENUM
{
  ADM_SERVICENOTICETYPE_INFO = 0,
  ADM_SERVICENOTICETYPE_ALERT,
  ADM_SERVICENOTICETYPE_CRITICALISSUE
};

/// <summary>
/// Bit values, so levels combine; a value like 3 means READ and CHANGE together.
/// </summary>
[ComVisible(true), Flags]
public enum ADM_USERACCESSPERMISSION_ENUM
{
  ADM_USERACCESSPERMISSION_NONE = 0, // user is not granted any permission
  ADM_USERACCESSPERMISSION_READ = 1, // permission to read
  ADM_USERACCESSPERMISSION_CHANGE = 2, // permission to read and change
  ADM_USERACCESSPERMISSION_FULL = 4, // permission to read, change, create and delete
};

/// <summary>
///     Password generation type.
/// </summary>
[ComVisible(true)]
public enum ADM_PASSWORDGENERATIONTYPE_ENUM
{
  /// <summary>
  ///     Password does not need to be generated.
  /// </summary>
  ADM_PASSWORDGENERATIONTYPE_NONE = 0,

  /// <summary>
  ///     Password should be generated using template.
  /// </summary>
  ADM_PASSWORDGENERATIONTYPE_TEMPLATE = 1,

  /// <summary>
  ///     Password should be generated randomly.
  /// </summary>
  ADM_PASSWORDGENERATIONTYPE_RANDOM = 2
};

/// <summary>
/// Old style script types.
/// </summary>
[ComVisible(true)]
public enum ADM_SCRIPTTYPE_ENUM
{
  /// <summary>
  /// Generic OS program (batch file, cmd file, etc.)
  /// </summary>
  ADM_SCRIPTTYPE_PROGRAM = 0,
  /// <summary>
  /// PowerShell 1.0.
  /// </summary>
  ADM_SCRIPTTYPE_POWERSHELL = 1
};

/// <summary>
/// Action log types.
/// </summary>
[ComVisible(true)]
public enum ADM_LOG_TYPE_ENUM
{
  /// <summary>
  ///     Action log.
  /// </summary>
  ADM_LOG_TYPE_ACTIONLOG = 0,

  /// <summary>
  ///     Modification log.
  /// </summary>
  ADM_LOG_TYPE_MODIFICATIONLOG,

  /// <summary>
  ///     General log.
  /// </summary>
  ADM_LOG_TYPE_GENERALLOG,
  ADM_LOG_TYPE_SUMMARYLOG = 3
};

/// <summary>
/// Bit field; further options need their own power of two, e.g. 1 &lt;&lt; 1, so existing
/// combinations keep their meaning.
/// </summary>
[ComVisible(true), Flags]
public enum ADM_SETINFOPARAMS_ENUM
{
  ADM_SETINFOPARAMS_NONE = 0,
  ADM_SETINFOPARAMS_RESOLVEVALUEREFERENCES = 1 << 0,
  // Refresh the object after SetInfo.
  ADM_SETINFO_NO_AUTH_REFRESH = 1 << 1
}

[ComVisible(true)]
public enum ADM_COMPARISONOPERATOR_ENUM 
{
	/// <summary>
	/// Implicit values 0 to 13 in pairs, each operator followed by its negation; an insertion
	/// shifts every stored operator after it.
	/// </summary>
	ADM_COMPARISONOPERATOR_EQUAL,
	ADM_COMPARISONOPERATOR_NOTEQUAL,
	ADM_COMPARISONOPERATOR_STARTWITH,
	ADM_COMPARISONOPERATOR_NOTSTARTWITH,
	ADM_COMPARISONOPERATOR_ENDWITH,
	ADM_COMPARISONOPERATOR_NOTENDWITH,
	ADM_COMPARISONOPERATOR_EMPTY,
	ADM_COMPARISONOPERATOR_NOTEMPTY,
	ADM_COMPARISONOPERATOR_CONTAIN,
	ADM_COMPARISONOPERATOR_NOTCONTAIN,
	ADM_COMPARISONOPERATOR_MATCHREGEXP,
	ADM_COMPARISONOPERATOR_NOTMATCHREGEXP,
	ADM_COMPARISONOPERATOR_LESSOREQUAL,
	/// <summary>
	/// The trailing comma and the stray semicolon after the closing brace are both legal C# and
	/// change nothing.
	/// </summary>
	ADM_COMPARISONOPERATOR_GREATEROREQUAL,
}
;

[ComVisible(true)]
public enum ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM 
{
	ADM_CHANGEGROUPMEMBERSHIPACTION_ADD,
	ADM_CHANGEGROUPMEMBERSHIPACTION_REMOVE,
}
;

[ComVisible(true)]
public enum ADM_DELETEOBJECTFLAGS_ENUM
{
  /// <summary>
  /// SUBTREE is 0, so a default or unset value selects subtree deletion.
  /// </summary>
  ADM_DELETEOBJECTFLAGS_SUBTREE,
  ADM_DELETEOBJECTFLAGS_LEAF,
  ADM_DELETEOBJECTFLAGS_AUTO,
}
;

[ComVisible(true)]
public enum ADM_MAILBOXTYPEFORCONVERSION_ENUM
{
  ADM_MAILBOXTYPEFORCONVERSION_REGULAR,
  ADM_MAILBOXTYPEFORCONVERSION_SHARED,
  ADM_MAILBOXTYPEFORCONVERSION_ROOM,
  ADM_MAILBOXTYPEFORCONVERSION_EQUIPMENT,
  ADM_MAILBOXTYPEFORCONVERSION_NOTAREMOTEMAILBOX = 4,
}
;

[ComVisible(true)]
public enum ADM_VALUETARGET_ENUM
{
  // Property value of a normal object.
  ADM_VALUETARGET_REGULAR,
  // Search filter clause value of a constraint object.
  ADM_VALUETARGET_SEARCHFILTER,
};

/// <summary>
/// NONE is 0 and the other values are distinct bits, so formats combine; 1, 2 and 4 are not used
/// here.
/// </summary>
[ComVisible(true), Flags]
public enum ADM_ACTIONNAMEFORMAT_ENUM
{
  // Use default name format.
  ADM_ACTIONNAMEFORMAT_NONE,
  // Use in action data format.
  ADM_ACTIONNAMEFORMAT_INADDITIONALDATA = 8,
  // Use short action name format.
  ADM_ACTIONNAMEFORMAT_SHORTNAME = 16,
  // Use object type name format.
  ADM_ACTIONNAMEFORMAT_OBJECTTYPE = 32,
  // Use the specific form (names the target object).
  ADM_ACTIONNAMEFORMAT_SPECIFIC = 64,
  // Use the continuous tense form.
  ADM_ACTIONNAMEFORMAT_CONTINUOUS = 128,
  // Capitalize the first letter.
  ADM_ACTIONNAMEFORMAT_CAPITALIZED = 256,
  // Use the form for objects in the Recycle Bin.
  ADM_ACTIONNAMEFORMAT_FOR_RECYCLE_BIN = 512,
}
;

[ComVisible(true)]
public enum ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM
{
  // Do not delete the user account's home directory.
  ADM_USERHOMEDIRECTORYDELETECONDITION_NONE,
  // Delete user account's home directory only if it is empty.
  ADM_USERHOMEDIRECTORYDELETECONDITION_IFEMPTY,
}

[ComVisible(true), Flags]
public enum ADS_DEREFENUM
{
  /// <summary>
  /// Declared Flags, but the values are sequential 0 to 3: ALWAYS (3) equals SEARCHING | FINDING.
  /// </summary>
  ADS_DEREF_NEVER, // default
  ADS_DEREF_SEARCHING,
  ADS_DEREF_FINDING,
  ADS_DEREF_ALWAYS,
}
;

[ComVisible(true)]
public enum ADS_SCOPEENUM
{
  /// <summary>
  /// BASE is 0, so a default value searches only the base object.
  /// </summary>
  ADS_SCOPE_BASE,
  ADS_SCOPE_ONELEVEL,
  ADS_SCOPE_SUBTREE
}
;

[ComVisible(true)]
public enum ADM_SCOPEBASEOBJECTTYPE_ENUM
{
  ADM_SCOPEBASEOBJECTTYPE_CONTAINER,
  ADM_SCOPEBASEOBJECTTYPE_GROUP,
  ADM_SCOPEBASEOBJECTTYPE_BUSINESSUNIT,
  ADM_SCOPEBASEOBJECTTYPE_ALL_DIRECTORY,
  ADM_SCOPEBASEOBJECTTYPE_CONFIGURATION
}
;

[ComVisible(true), Flags]
public enum ADS_CHASE_REFERRALS_ENUM
{
  /// <summary>
  /// ALWAYS (0x60) is exactly SUBORDINATE | EXTERNAL (0x20 | 0x40).
  /// </summary>
  ADS_CHASE_REFERRALS_NEVER = 0x00, // default

  ADS_CHASE_REFERRALS_SUBORDINATE = 0x20,

  ADS_CHASE_REFERRALS_EXTERNAL = 0x40,

  ADS_CHASE_REFERRALS_ALWAYS = 0x60
}

;

[ComVisible(true), Flags]
public enum ADS_SECURITY_INFO_ENUM
{
  /// <summary>
  /// Bits combine to request several parts at once, e.g. OWNER | DACL = 0x5.
  /// </summary>
  ADS_SECURITY_INFO_OWNER = 0x00000001,
  ADS_SECURITY_INFO_GROUP = 0x00000002,
  ADS_SECURITY_INFO_DACL = 0x00000004,
  ADS_SECURITY_INFO_SACL = 0x00000008
}
;

[Flags]
public enum ADS_GROUP_TYPE_ENUM
{
  ADS_GROUP_TYPE_GLOBAL_GROUP = 0x00000002,
  ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP = 0x00000004,
  /// <summary>
  /// Same value as DOMAIN_LOCAL_GROUP, so converting 4 to text may give either name.
  /// </summary>
  ADS_GROUP_TYPE_LOCAL_GROUP = 0x00000004,
  ADS_GROUP_TYPE_UNIVERSAL_GROUP = 0x00000008,
  /// <summary>
  /// Written with unchecked because 0x80000000 does not fit in a signed int; it becomes the sign
  /// bit, so a security group's combined type is negative, e.g. global security = 0x80000002.
  /// </summary>
  ADS_GROUP_TYPE_SECURITY_ENABLED = unchecked((int)0x80000000)
}
;

[ComVisible(true)]
public enum ADM_OBJECTTYPE_ICON_ENUM
{
  ADM_OBJECTTYPE_ICON_UNKNOWN,
  ADM_OBJECTTYPE_ICON_ACTIVEDIRECTORY,
  ADM_OBJECTTYPE_ICON_DOMAIN,
  ADM_OBJECTTYPE_ICON_CONTAINER,
  ADM_OBJECTTYPE_ICON_COMPUTER,
  ADM_OBJECTTYPE_ICON_CONTACT,
  ADM_OBJECTTYPE_ICON_GROUP,
  ADM_OBJECTTYPE_ICON_USER,
  ADM_OBJECTTYPE_ICON_DC,
  ADM_OBJECTTYPE_ICON_BUSINESS_UNIT_CONTAINER,
  ADM_OBJECTTYPE_ICON_BUSINESS_UNIT,
}
;

[ComVisible(true)]
public enum AzureADGroupType
{
  /// <summary>
  /// The numbers are explicit, so reordering the members does not change the values callers send.
  /// </summary>
  Unknown = 0, // Should not be specified when creating or populating group
  Microsoft365 = 1, // When creating, if MailNickName is specified creates a Microsoft365 group otherwise it's a security group
  Distribution = 2, // A Distribution group is mail-enabled and has Visibility of Public or Private
  MailEnabledSecurity = 3, // A MailEnabledSecurity group is mail-enabled and has Visibility of Public or Private
  Security = 4 // A 'Security' group can only be specified when the Directory setting 'Sync Operations' < 'Allow Cloud Security Groups' is enabled
}

/// <summary>
///   Authenticator applications available for TOTP enrollment.
/// </summary>
[ComVisible(true)]
public enum ADM_TOTPENROLLMENTAPPLICATION_ENUM : int
{
    /// <summary>Google Authenticator</summary>
    ADM_TOTPENROLLMENTAPPLICATION_GOOGLE = 0,
    /// <summary>Authy</summary>
    ADM_TOTPENROLLMENTAPPLICATION_AUTHY = 1,
    /// <summary>Microsoft Authenticator</summary>
    ADM_TOTPENROLLMENTAPPLICATION_MICROSOFT = 2,
    /// <summary>Okta Verify</summary>
    ADM_TOTPENROLLMENTAPPLICATION_OKTA = 3,
    /// <summary>OneLogin Protect</summary>
    ADM_TOTPENROLLMENTAPPLICATION_ONELOGIN = 4,
    /// <summary>Cisco DUO</summary>
    ADM_TOTPENROLLMENTAPPLICATION_DUO = 5,
    /// <summary>Auth0 Guardian</summary>
    ADM_TOTPENROLLMENTAPPLICATION_AUTH0 = 6,   
    /// <summary>Any authenticator application</summary>
    ADM_TOTPENROLLMENTAPPLICATION_ANY = 7,
};

}
