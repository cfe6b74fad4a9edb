/*
 * Holds a mailbox database built from an ExchangeMailboxDatabaseBuilder and tied to its owning
 * ExchangeServer, which supplies its organization. The constructor converts the builder's raw
 * kilobyte and second values into sizes and a TimeSpan. Each value stays null when the builder had
 * none. GetMailboxDatabase finds the database a directory object is homed on by reading homeMDB
 * and looking that DN up in the given organization.
 */
using System;

using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Ldap;

#nullable enable

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal class ExchangeMailboxDatabase : ExchangeConfigurationObject
{
    public ExchangeMailboxDatabase(ExchangeMailboxDatabaseBuilder objectBuilder, ExchangeServer server) : base(objectBuilder)
    {
        this.server = server;
        // Each quota is converted on its own, so any mix can be null; for example,
        // IssueWarningQuotaKB of 1024 becomes a 1024 KB size.
        if (objectBuilder.IssueWarningQuotaKB.HasValue)
        {
            issueWarningQuota = AdmByteQuantifiedSize.CreateFromKBytes(objectBuilder.IssueWarningQuotaKB.Value);
        }
        if (objectBuilder.ProhibitSendQuotaKB.HasValue)
        {
            prohibitSendQuota = AdmByteQuantifiedSize.CreateFromKBytes(objectBuilder.ProhibitSendQuotaKB.Value);
        }
        if (objectBuilder.ProhibitSendReceiveQuotaKB.HasValue)
        {
            prohibitSendReceiveQuota = AdmByteQuantifiedSize.CreateFromKBytes(objectBuilder.ProhibitSendReceiveQuotaKB.Value);
        }
        if (objectBuilder.DeletedItemRetentionSec.HasValue)
        {
            // For example, 1209600 seconds becomes a TimeSpan of 14 days.
            deletedItemRetention = TimeSpan.FromSeconds(objectBuilder.DeletedItemRetentionSec.Value);
        }
        // The retention value is a plain enum copied as is, so it holds the builder's default when
        // the directory had no flags.
        retentionValue = objectBuilder.RetentionValue;
    }

    /// <summary>
    /// The organization is always the owning server's, so a database can't belong to a different
    /// organization than its server.
    /// </summary>
    public override ExchangeOrganization Organization => server.Organization;

    public ExchangeServer Server => server;

    public AdmByteQuantifiedSize? IssueWarningQuota => issueWarningQuota;

    public AdmByteQuantifiedSize? ProhibitSendQuota => prohibitSendQuota;

    public AdmByteQuantifiedSize? ProhibitSendReceiveQuota => prohibitSendReceiveQuota;

    public TimeSpan? DeletedItemRetention => deletedItemRetention;

    public DeletedItemRetentionValue RetentionValue => retentionValue;

    public static ExchangeMailboxDatabase? GetMailboxDatabase(IAdmObject targetObject, ExchangeOrganization exchangeOrganization)
    {
        ((Interop.Adsi.IADs)targetObject).GetInfoEx(new[] { "homeMDB" }, 0);
        string? databaseDN = AdsiHelper.GetAttributeValue<string>((Interop.Adsi.Cache.IADsPropertyList)targetObject, "homeMDB", null);
        // Null is returned when the object has no homeMDB, or when the organization doesn't know
        // that DN as a mailbox database.
        if (databaseDN == null)
        {
            return null;
        }
        DN dn = new(databaseDN);
        if (!exchangeOrganization.TryGetObject<ExchangeMailboxDatabase>(dn, out ExchangeMailboxDatabase? objectStoreDatabase))
        {
            return null;
        }
        return objectStoreDatabase;
    }

    private readonly ExchangeServer server;
    private readonly AdmByteQuantifiedSize? issueWarningQuota;
    private readonly AdmByteQuantifiedSize? prohibitSendQuota;
    private readonly AdmByteQuantifiedSize? prohibitSendReceiveQuota;
    private readonly TimeSpan? deletedItemRetention;
    private readonly DeletedItemRetentionValue retentionValue;
}
