using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents a mailbox feature.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM
    {
        /// <summary>
        /// Outlook Web App.
        /// </summary>
        ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA = 0,
        /// <summary>
        /// ActiveSync.
        /// </summary>
        ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC = 1,
        /// <summary>
        /// Unified Messaging.
        /// </summary>
        ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING = 3,
        /// <summary>
        /// MAPI.
        /// </summary>
        ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI = 4,
        /// <summary>
        /// POP3.
        /// </summary>
        ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3 = 5,
        /// <summary>
        /// IMAP.
        /// </summary>
        ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP = 6,
        /// <summary>
        /// Archive.
        /// </summary>
        ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE = 7,
        /// <summary>
        /// OMA.
        /// </summary>
        ADM_EXCHANGE_MAILBOXFEATURETYPE_OMA = 8,
        /// <summary>
        /// UIS.
        /// </summary>
        ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS = 9,
        /// <summary>
        /// UDN.
        /// </summary>
        ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN = 10,
        /// <summary>
        /// Outlook app.
        /// </summary>
        ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP = 11,
        /// <summary>
        /// Retention hold.
        /// </summary>
        ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD = 12,
        /// <summary>
        /// Litigation hold.
        /// </summary>
        ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD = 13,
        ADM_EXCHANGE_MAILBOXFEATURETYPE_OWAFORDEVICES = 14,
    }

    /// <summary>
    /// Represents the type of a mailbox.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXCHANGE_MAILBOXTYPE_ENUM
    {
        /// <summary>
        /// The type is not defined.
        /// </summary>
        ADM_EXCHANGE_MAILBOXTYPE_NONE = 0,
        /// <summary>
        /// User mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOXTYPE_USER = 1,
        /// <summary>
        /// Shared mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOXTYPE_SHARED = 2,
        /// <summary>
        /// Linked mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOXTYPE_LINKED = 3,
        /// <summary>
        /// Room mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOXTYPE_ROOM = 4,
        /// <summary>
        /// Equipment mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOXTYPE_EQUIPMENT = 5,
        /// <summary>
        /// Public folder mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOXTYPE_PUBLICFOLDER = 6,
        /// <summary>
        /// System mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOXTYPE_SYSTEM = 7,
    }

    /// <summary>
    /// Represents Exchange version.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXCHANGE_VERSION
    {
        /// <summary>
        /// The version is not defined.
        /// </summary>
        ADM_EXCHANGE_UNKNOWN = 0,
        /// <summary>
        /// Exchange 2003.
        /// </summary>
        ADM_EXCHANGE_2003 = 1,
        /// <summary>
        /// Exchange 2007.
        /// </summary>
        ADM_EXCHANGE_2007 = 2,
        /// <summary>
        /// Exchange 2010.
        /// </summary>
        ADM_EXCHANGE_2010 = 3,
        /// <summary>
        /// Exchange 2013.
        /// </summary>
        ADM_EXCHANGE_2013 = 4,
        /// <summary>
        /// Exchange 2016.
        /// </summary>
        ADM_EXCHANGE_2016 = 5,
        /// <summary>
        /// Exchange 2019.
        /// </summary>
        ADM_EXCHANGE_2019 = 6,
        /// <summary>
        /// Exchange Online.
        /// </summary>
        ADM_EXCHANGE_ONLINE = 1000,
        ADM_EXCHANGE_VERSION_ANY = 1001,
        ADM_EXCHANGE_VERSION_NOT_SET = -1,
        /// <summary>
        /// Exchange 5.5, Exchange 2000 and Exchange 2003 with its first feature pack, which the web
        /// interface's Exchange property pages still tell apart.
        /// </summary>
        ADM_EXCHANGE_5_5 = 1002,
        ADM_EXCHANGE_2000 = 1003,
        ADM_EXCHANGE_2003_FP1 = 1004,
    }

    /// <summary>
    /// Represents mailbox rights.
    /// </summary>
    [ComVisible(true)]
    [Flags]
    public enum ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM
    {
        ADM_EXCHANGE_MAILBOX_RIGHTS_NONE = 0x00000000,
        /// <summary>
        /// A trustee has full access to the mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS = 0x00000001,
        /// <summary>
        /// A trustee has full access to the mailbox through an external account.
        /// </summary>
        ADM_EXCHANGE_MAILBOX_RIGHTS_EXTERNAL_ACCOUNT = 0x00000004,
        /// <summary>
        /// A trustee has the rights to delete items in a mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOX_RIGHTS_DELETE_ITEM = 0x00010000,
        /// <summary>
        /// A trustee has the rights to read the ACL for a mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOX_RIGHTS_READ_PERMISSION = 0x00020000,
        /// <summary>
        /// A trustee has the rights to change the ACL for a mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOX_RIGHTS_CHANGE_PERMISSION = 0x00040000,
        /// <summary>
        /// A trustee has the rights to change the owner on a mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOX_RIGHTS_CHANGE_OWNER = 0x00080000
    }

    /// <summary>
    /// Represents type of Exchange mail params object.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXCHANGE_MAILPARAMSTYPE_ENUM
    {
        /// <summary>
        /// The type is not defined.
        /// </summary>
        ADM_EXCHANGE_MAILPARAMSTYPE_NONE = 0,
        /// <summary>
        /// The AdmExchangeMailboxParameters object represents settings supplied when mailboxes are created or moved.
        /// </summary>
        ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX = 1,
        /// <summary>
        /// The AdmExchangeMailEnabledContactParameters object represents settings supplied when mail-enabled contacts are created or mail-enabled.
        /// </summary>
        ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT = 2,
        /// <summary>
        /// The AdmExchangeMailEnabledGroupParameters object represents settings supplied when mail-enabled groups are created or mail-enabled.
        /// </summary>
        ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP = 3,
        /// <summary>
        /// The AdmExchangeResourceMailboxParameters object represents settings supplied when moving resource mailboxes.
        /// </summary>
        ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX = 4,
        ADM_EXCHANGE_MAILPARAMSTYPE_EXTENDEDMAILBOX = 5,
        ADM_EXCHANGE_MAILPARAMSTYPE_CALENDAR = 6,
        ADM_EXCHANGE_MAILPARAMSTYPE_FORCE_ADJUST = 7
    }

    /// <summary>
    /// Membership parameters of a mail-enabled group.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM
    {
        /// <summary>
        /// Members can depart only by administrator action, such as granting permission to join and depart freely.
        /// </summary>
        ADM_EXCHANGE_MEMBERDEPARTTYPE_CLOSED = 0,
        /// <summary>
        /// Members can depart the group without requiring the approval of the group owner.
        /// </summary>
        ADM_EXCHANGE_MEMBERDEPARTTYPE_OPEN = 1,
    }

    /// <summary>
    /// Membership parameters of a mail-enabled group.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXCHANGE_MEMBERJOINTYPE_ENUM
    {
        /// <summary>
        /// New members can be added only by administrator action.
        /// </summary>
        ADM_EXCHANGE_MEMBERJOINTYPE_CLOSED = 0,
        /// <summary>
        ///  New members can add themselves to the group without requiring the approval of the group owner.
        /// </summary>
        ADM_EXCHANGE_MEMBERJOINTYPE_OPEN = 1,
        /// <summary>
        /// The group owner must approve each request to join the group.
        /// </summary>
        ADM_EXCHANGE_MEMBERJOINTYPE_APPROVALREQUIRED = 2,
    }

    /// <summary>
    /// The type of the POP3 message encoding option.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM
    {
        /// <summary>
        /// MIMEHTML + Text
        /// </summary>
        ADM_EXCHANGE_POPMESSAGEENCODINGTYPE_MIMEHTMLANDTEXT = 0,
        /// <summary>
        /// MIME Text
        /// </summary>
        ADM_EXCHANGE_POPMESSAGEENCODINGTYPE_MIMETEXT = 1,
        /// <summary>
        /// UUEncode BinHex + Text
        /// </summary>
        ADM_EXCHANGE_POPMESSAGEENCODINGTYPE_UUENCODEBINTEXT = 2,
        /// <summary>
        /// UUEncode HTML + Text
        /// </summary>
        ADM_EXCHANGE_POPMESSAGEENCODINGTYPE_UUENCODE = 3,
        /// <summary>
        /// MIME HTML
        /// </summary>
        ADM_EXCHANGE_POPMESSAGEENCODINGTYPE_MIMEHTML = 4,
    }

    /// <summary>
    /// The type of the MIME retrieval option for POP3 and IMAP protocols.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM
    {
        /// <summary>
        /// Content converted in Text format
        /// </summary>
        ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TEXT = 0,
        /// <summary>
        /// Content converted in HTML Message format
        /// </summary>
        ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTML = 1,
        /// <summary>
        /// HTML with alternative Text converted in Plain Text
        /// </summary>
        ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTMLANDALTERNATIVETEXT = 2,
        /// <summary>
        /// Content converted in Enriched Text format
        /// </summary>
        ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXT = 3,
        /// <summary>
        /// Enriched Text with alternative Text converted in Plain Text
        /// </summary>
        ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXTANDALTERNATIVETEXT = 4,
        /// <summary>
        /// Send the message body in its native format (no conversion needed).
        /// </summary>
        ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_BESTBODYFORMAT = 5,
        /// <summary>
        /// Send as TNEF with no conversion (clients must understand Outlook rich content).
        /// </summary>
        ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TNEF = 6,
        ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_UNKNOWN = 7,
    }

    /// <summary>
    /// The state of Out of Office reply.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXCHANGE_OOFSTATETYPE_ENUM
    {
        /// <summary>
        /// Reply disabled.
        /// </summary>
        ADM_EXCHANGE_OOFSTATETYPE_DISABLED = 0,
        /// <summary>
        /// Reply enabled.
        /// </summary>
        ADM_EXCHANGE_OOFSTATETYPE_ENABLED = 1,
        /// <summary>
        /// Reply will be enabled during some time.
        /// </summary>
        ADM_EXCHANGE_OOFSTATETYPE_SCHEDULED = 2
    }

    /// <summary>
    /// ADM_EXCHANGE_SELECTITEMSMODE_ENUM
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXCHANGE_SELECTITEMSMODE_ENUM
    {
        /// <summary>
        /// The type is not defined.
        /// </summary>
        ADM_EXCHANGE_SELECTITEMSMODE_NONE = 0,
        /// <summary>
        /// All mailboxes will be exported.
        /// </summary>
        ADM_EXCHANGE_SELECTITEMSMODE_ALL = 1,
        /// <summary>
        /// Only the specified mailbox will be exported.
        /// </summary>
        ADM_EXCHANGE_SELECTITEMSMODE_SPECIFIC = 2
    }


    /// <summary>
    /// The type of moderation notification.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM
    {
        /// <summary>
        /// Senders will never receive a notification from the group when their email fails moderation.
        /// </summary>
        ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_NEVER = 0,
        /// <summary>
        /// Only senders within the authenticated senders network will receive a notification from the group when their email fails moderation.
        /// </summary>
        ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_INTERNAL = 2,
        /// <summary>
        /// All senders will receive a notification from the group when their email fails moderation.
        /// </summary>
        ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ALWAYS = 6
    }

    /// <summary>
    /// The type that describes Unified Messaging mailbox lockout status.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM
    {
        /// <summary>
        /// The status is unknown.
        /// </summary>
        ADM_EXCHANGE_UMLOCKOUTSTATUS_UNKNOWN = 0,
        /// <summary>
        /// The mailbox is not locked out.
        /// </summary>
        ADM_EXCHANGE_UMLOCKOUTSTATUS_NOTLOCKEDOUT = 1,
        /// <summary>
        /// The mailbox is locked out.
        /// </summary>
        ADM_EXCHANGE_UMLOCKOUTSTATUS_LOCKEDOUT = 2
    }

    /// <summary>
    /// The type of the Rich Text Format setting.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM
    {
        /// <summary>
        /// Never.
        /// </summary>
        ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_NEVER = 0,
        /// <summary>
        /// Always.
        /// </summary>
        ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ALWAYS = 1,
        /// <summary>
        /// Use default settings.
        /// </summary>
        ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_USEDEFAULTSETTINGS = 2
    }

    /// <summary>
    /// ADM_EXPORTMAILBOXACTION_MODE_ENUM
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXPORTMAILBOXACTION_MODE_ENUM
    {
        /// <summary>
        /// Export mailboxes
        /// </summary>
        ADM_EXPORTMAILBOXACTION_MODE_EXPORT = 0,
        /// <summary>
        /// Create a mailbox export request.
        /// </summary>
        ADM_EXPORTMAILBOXACTION_MODE_CREATEREQUEST = 1,
        /// <summary>
        /// Get mailbox export result.
        /// </summary>
        ADM_EXPORTMAILBOXACTION_MODE_GETSTATUS = 2,
        /// <summary>
        /// Cancel a mailbox export request.
        /// </summary>
        ADM_EXPORTMAILBOXACTION_MODE_CANCELREQUEST = 3,
        /// <summary>
        /// Delete a mailbox export request.
        /// </summary>
        ADM_EXPORTMAILBOXACTION_MODE_DELETEREQUEST = 4
    }

    /// <summary>
    /// ADM_EXPORTMAILBOXSTATUS_ENUM
    /// </summary>
    [ComVisible(true)]
    public enum ADM_EXPORTMAILBOXSTATUS_ENUM
    {
        /// <summary>
        /// The status is unknown.
        /// </summary>
        ADM_EXPORTMAILBOXSTATUS_NONE = 0,
        /// <summary>
        /// The export is in-process.
        /// </summary>
        ADM_EXPORTMAILBOXSTATUS_INPROCESS = 1,
        /// <summary>
        /// The export has succeeded.
        /// </summary>
        ADM_EXPORTMAILBOXSTATUS_SUCCEEDED = 2,
        /// <summary>
        /// The export has failed.
        /// </summary>
        ADM_EXPORTMAILBOXSTATUS_FAILED = 3
    }

    /// <summary>
    /// Represents options of AdmExchangeObject.GetExchangeParams method.
    /// </summary>
    [ComVisible(true)]
    [Flags]
    public enum ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM
    {
        /// <summary>
        /// The default behavior.
        /// </summary>
        ADM_GET_EXCHANGE_PARAMS_FLAGS_NONE = 0,
        /// <summary>
        /// Specifies that parameters for installed administration objects of non-published Windows services are to be retrieved.
        /// </summary>
        ADM_GET_EXCHANGE_PARAMS_FLAGS_FETCHALL = 0x0001,
        ADM_GET_EXCHANGE_PARAMS_FLAGS_USE_CACHE = 0x0002,
        ADM_GET_EXCHANGE_PARAMS_FLAGS_RETURN_ONLY_LOCAL_PARAMS = 0x0004,
        ADM_GET_EXCHANGE_PARAMS_FLAGS_EFFECTIVE = 0x0008,
    }

    /// <summary>
    /// The type of the automatic mailbox storage selection.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM
    {
        /// <summary>
        /// The type is not defined.
        /// </summary>
        ADM_MAILBOXSTORAGESELECTIONTYPE_NONE = 0,
        /// <summary>
        /// Select a mailbox store using round-robin load balancing.
        /// </summary>
        ADM_MAILBOXSTORAGESELECTIONTYPE_ROUNDROBIN = 1,
        /// <summary>
        /// Select the mailbox store that has the fewest current mailboxes compared to other mailbox stores.
        /// </summary>
        ADM_MAILBOXSTORAGESELECTIONTYPE_LEASTMAILBOXNUMBER = 2
    }

    /// <summary>
    /// ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM
    /// </summary>
    [ComVisible(true)]
    public enum ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM
    {
        /// <summary>
        /// The state is not defined.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_UNKNOWN = 0,
        /// <summary>
        /// The device is allowed to synchronize with the Exchange server.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_ALLOWED = 1,
        /// <summary>
        /// The device is blocked from synchronizing with the Exchange server.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_BLOCKED = 2,
        /// <summary>
        /// The device is blocked from synchronizing with the Exchange server while the cause is being resolved.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_QUARANTINED = 3,
        /// <summary>
        /// The device is waiting for confirmation.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_DEVICEDISCOVERY = 4
    }

    /// <summary>
    /// ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM
    /// </summary>
    [ComVisible(true)]
    public enum ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM
    {
        /// <summary>
        /// The reason is not defined.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_UNKNOWN = 0,
        /// <summary>
        /// Access is controlled by a global ActiveSync setting that applies to all mobile devices in the organization.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_GLOBAL = 1,
        /// <summary>
        /// Access is controlled by an Exchange ActiveSync setting specific to an individual mobile device.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_INDIVIDUAL = 2,
        /// <summary>
        /// Access is controlled by an ActiveSync settings that applies to all mobile devices of a particular type.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_DEVICERULE = 3,
        /// <summary>
        /// Access change is triggered by device ActiveSync software upgrade or a new ActiveSync feature pack.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_UPGRADE = 4,
        /// <summary>
        /// Access is triggered from a change to any of the following ActiveSync policy settings:
        /// 1) Select hardware encryption capabilities
        /// 2) Minimum password length
        /// 3) Inactivity time before device is locked
        /// 4) Allow simple password
        /// 5) Require device encryption
        /// 6) Password complexity
        /// 7) Require alphanumeric password
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_POLICY = 5,
        /// <summary>
        /// Access is quarantined due to UserAgent strings changing.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_USERAGENTSCHANGES = 6,
        /// <summary>
        /// Access is quarantined due to repeatedly executed ActiveSync commands.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_RECENTCOMMANDS = 7,
        /// <summary>
        /// Access is quarantined by watson report.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_WATSONS = 8,
        /// <summary>
        /// Access is quarantined because a mailbox ran out of ActiveSync budget (CPU usage)
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_OUTOFBUDGETS = 9,
        /// <summary>
        /// Access is quarantined and then allowed again for all mobile devices associated with an Exchange mailbox.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_SYNCCOMMANDS = 10,
        /// <summary>
        /// Values 11 through 23 follow straight on from 10 with no gaps, so the whole enumeration
        /// covers 0 to 23. COM clients receive these members as plain integers. Renumbering or
        /// inserting a member in the middle would change what those clients already read. New
        /// reasons belong after the last member, with the next free number.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENABLENOTIFICATIONEMAIL = 11,
        /// <summary>
        /// This value is 12. Clients compare it as a number, so it must not move even if members
        /// are regrouped by meaning.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_COMMANDFREQUENCY = 12,
        /// <summary>
        /// Values 13 to 16 all start with the AAD prefix and sit next to each other. Code that
        /// checks the range 13 to 16 relies on that order.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_AADBLOCKDUETOACCESSPOLICY = 13,
        /// <summary>
        /// This value is 14. It must stay next to 15, which names the same compromised-password
        /// cause with a different outcome.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_AADBLOCKDUETOCOMPROMISEDPASSWORD = 14,
        /// <summary>
        /// This value is 15. It pairs with 14: 14 blocks the device, while this one asks for
        /// interaction for the same cause.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_AADINTERACTIONREQUIREDDUETOCOMPROMISEDPASSWORD = 15,
        /// <summary>
        /// This value is 16 and is the last member with the AAD prefix.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_AADREQUIREMFA = 16,
        /// <summary>
        /// This value is 17. It is the only member that mentions a managed app.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_DEVICENOTKNOWNWITHMANAGEDAPP = 17,
        /// <summary>
        /// Values 18 to 20 share the External prefix and form one continuous run. A check on that
        /// run is 18 &lt;= value &lt;= 20.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_EXTERNALCOMPLIANCE = 18,
        /// <summary>
        /// This value is 19, the middle member of the External run from 18 to 20.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_EXTERNALENROLLMENT = 19,
        /// <summary>
        /// This value is 20 and closes the External run. The name is used as it stands.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_EXTERNALMDM = 20,
        /// <summary>
        /// This value is 21. It is the first of the two members that start with Outlook.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_OUTLOOKDESKTOPBLOCKDUETOCONSUMERMIGRATION = 21,
        /// <summary>
        /// This value is 22. It is the second Outlook member.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_OUTLOOKMOBILEUPSELLINTERRUPT = 22,
        /// <summary>
        /// This value is 23, the highest defined value. A range check against the top of this
        /// enumeration must move up whenever a member is added after it.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_UNFAMILIARLOCATION = 23
    }

    /// <summary>
    /// ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM
    /// </summary>
    [ComVisible(true)]
    public enum ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM
    {
        /// <summary>
        /// Mobile operator settings cannot be determined due to an error.
        /// </summary>
        ADM_MOBILE_DEVICE_POLICY_APPSTATUS_UNKNWON = 0,
        /// <summary>
        /// Policy is NOT applied.
        /// </summary>
        ADM_MOBILE_DEVICE_POLICY_APPSTATUS_NOTAPPLIED = 1,
        /// <summary>
        /// Policy was applied on the mobile device.
        /// </summary>
        ADM_MOBILE_DEVICE_POLICY_APPSTATUS_APPLIEDINFULL = 2,
        /// <summary>
        /// Policy has been partially applied on the Mobile device.
        /// </summary>
        ADM_MOBILE_DEVICE_POLICY_APPSTATUS_PARTIALLYAPPLIED = 3,
        /// <summary>
        /// The mobile phone is externally managed by an MDM app.
        /// </summary>
        ADM_MOBILE_DEVICE_POLICY_APPSTATUS_EXTERNALLYMANAGED = 4
    }

    /// <summary>
    /// ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM
    /// </summary>
    [ComVisible(true)]
    public enum ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM
    {
        /// <summary>
        /// The state is unknown.
        /// </summary>
        ADM_MOBILE_DEVICE_WIPE_STATUS_UNKNOWN = 0,
        /// <summary>
        /// The device is not wiped.
        /// </summary>
        ADM_MOBILE_DEVICE_WIPE_STATUS_OK = 1,
        /// <summary>
        /// The device is waiting for the next status.
        /// </summary>
        ADM_MOBILE_DEVICE_WIPE_STATUS_WIPEPENDING = 2,
        /// <summary>
        /// The device is wiped successfully.
        /// </summary>
        ADM_MOBILE_DEVICE_WIPE_STATUS_WIPESUCCEEDED = 3,
        /// <summary>
        /// The device is waiting for the next status.
        /// </summary>
        ADM_MOBILE_DEVICE_WIPE_STATUS_ACCOUNTWIPEPENDING = 4,
        /// <summary>
        /// The device is synchronized successfully after being wiped.
        /// </summary>
        ADM_MOBILE_DEVICE_WIPE_STATUS_ACCOUNTWIPESUCCEEDED = 5
    }

    /// <summary>
    /// ADM_MOVEMAILBOXACTION_MODE_ENUM
    /// </summary>
    [ComVisible(true)]
    public enum ADM_MOVEMAILBOXACTION_MODE_ENUM
    {
        /// <summary>
        /// Create a move mailbox request.
        /// </summary>
        ADM_MOVEMAILBOXACTION_MODE_CREATEREQUEST = 0,
        /// <summary>
        /// Get current move move mailbox request status.
        /// </summary>
        ADM_MOVEMAILBOXACTION_MODE_GETREQUEST = 1,
        /// <summary>
        /// Cancel a move mailbox request.
        /// </summary>
        ADM_MOVEMAILBOXACTION_MODE_CANCELREQUEST = 2,
        /// <summary>
        /// Delete a move mailbox request.
        /// </summary>
        ADM_MOVEMAILBOXACTION_MODE_DELETEREQUEST = 3
    }


    /// <summary>
    /// ADM_MOVEMAILBOXREQUESTSTATUS_ENUM
    /// </summary>
    [ComVisible(true)]
    public enum ADM_MOVEMAILBOXREQUESTSTATUS_ENUM
    {
        /// <summary>
        /// Of the "None" type.
        /// </summary>
        ADM_MOVEMAILBOXREQUESTSTATUS_NONE = 0,
        /// <summary>
        /// Of the "Queued" type.
        /// </summary>
        ADM_MOVEMAILBOXREQUESTSTATUS_QUEUED,
        /// <summary>
        /// Of the "InProgress" type.
        /// </summary>
        ADM_MOVEMAILBOXREQUESTSTATUS_INPROGRESS,
        /// <summary>
        /// Of the "AutoSuspended" type.
        /// </summary>
        ADM_MOVEMAILBOXREQUESTSTATUS_AUTOSUSPENDED,
        /// <summary>
        /// Of the "CompletionInProgress" type.
        /// </summary>
        ADM_MOVEMAILBOXREQUESTSTATUS_COMPLETIONINPROGRESS,
        /// <summary>
        /// Of the "Completed" type.
        /// </summary>
        ADM_MOVEMAILBOXREQUESTSTATUS_COMPLETED = 10,
        /// <summary>
        /// Of the "CompletedWithWarning" type.
        /// </summary>
        ADM_MOVEMAILBOXREQUESTSTATUS_COMPLETEDWITHWARNING,
        /// <summary>
        /// Of the "Suspended" type.
        /// </summary>
        ADM_MOVEMAILBOXREQUESTSTATUS_SUSPENDED = 98,
        /// <summary>
        /// Of the "Failed" type.
        /// </summary>
        ADM_MOVEMAILBOXREQUESTSTATUS_FAILED = 99
    }

    /// <summary>
    /// Represents options of AdmExchangeObject.SetExchangeParams method.
    /// </summary>
    [ComVisible(true)]
    [Flags]
    public enum ADM_SET_EXCHANGE_PARAMS_FLAGS_ENUM
    {
        /// <summary>
        /// The default behavior.
        /// </summary>
        ADM_SET_EXCHANGE_PARAMS_FLAGS_NONE = 0,
        /// <summary>
        /// Specifies that AdmObjectReference automation objects will by resolved into the corresponding distinguished names.
        /// </summary>
        ADM_SET_EXCHANGE_PARAMS_FLAGS_RESOLVEVALUEREFERENCES = 0x0001,
        ADM_SET_EXCHANGE_PARAMS_FLAGS_DELETE = 0x0002,
        ADM_SET_EXCHANGE_PARAMS_FLAGS_UPDATE_TARGET = 0x0004,
        ADM_SET_EXCHANGE_PARAMS_FLAGS_IGNORE_INVALID_PROPS = 0x0008,
        ADM_SET_EXCHANGE_PARAMS_FLAGS_SECURITY_COMPLIANCE_CHECK = 0x0010,
    }

    /// <summary>
    /// Represents SIP URI types.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_UM_URI_TYPE_ENUM
    {
        /// <summary>
        /// TelExtn
        /// </summary>
        ADM_UM_URI_TYPE_TELEXTN = 1,
        /// <summary>
        /// E164
        /// </summary>
        ADM_UM_URI_TYPE_E164 = 2,
        /// <summary>
        /// SipName
        /// </summary>
        ADM_UM_URI_TYPE_SIPNAME = 3
    }

    /// <summary>
    /// ADM_UM_VOIP_SECURITY_TYPE_ENUM
    /// </summary>
    [ComVisible(true)]
    public enum ADM_UM_VOIP_SECURITY_TYPE_ENUM
    {
        /// <summary>
        /// SipSecured
        /// </summary>
        ADM_UM_VOIP_SECURITY_TYPE_SIPSECURED = 1,
        /// <summary>
        /// Unsecured
        /// </summary>
        ADM_UM_VOIP_SECURITY_TYPE_UNSECURED = 2,
        /// <summary>
        /// Secured
        /// </summary>
        ADM_UM_VOIP_SECURITY_TYPE_SECURED = 3
    }

    /// <summary>
    /// Options of the Exchange recipient synchronization source.
    /// </summary>
    [Flags]
    [ComVisible(true)]
    public enum ExchangeRecipientSyncSourceOptions
    {
        /// <summary>
        /// No options.
        /// </summary>
        None = 0,
        /// <summary>
        /// Exists.
        /// </summary>
        Exists = 0x0001,
        /// <summary>
        /// Organization.
        /// </summary>
        Organization = 0x0002,
        ActiveDirectory = 0x0004,
        EntraId = 0x0008,
        SyncedObject = 0x0010,
        MasterOnPremise = 0x0020
    }
}
