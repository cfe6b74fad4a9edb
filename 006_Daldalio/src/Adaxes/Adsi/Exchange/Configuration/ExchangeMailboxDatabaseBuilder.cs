/*
 * Collects mailbox database settings before an ExchangeMailboxDatabase is created. It starts
 * either from a DN plus the owning server's DN, or from the attributes of a directory search
 * result. Values stay in directory units: kilobytes, seconds and integer flags.
 * ExchangeMailboxDatabase converts them, and BuildObject needs an ExchangeServer as the parent.
 */
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;

#nullable enable

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal class ExchangeMailboxDatabaseBuilder : ExchangeConfigurationObjectBuilder
{
    public ExchangeMailboxDatabaseBuilder(DN dn, DN serverDN) : base(dn)
    {
        this.serverDN = serverDN;
    }

    public ExchangeMailboxDatabaseBuilder(AdmSearchResult searchResult) : base(searchResult)
    {
        // msExchOwningServer is read without a Contains check, so the search result must include
        // it; all the attributes below are optional.
        serverDN = new DN((string)searchResult.Properties["msExchOwningServer"].Value);
        if (searchResult.Properties.Contains("mDBStorageQuota"))
        {
            // mDBStorageQuota feeds the issue-warning quota, mDBOverQuotaLimit the prohibit-send
            // quota, and mDBOverHardQuotaLimit the prohibit-send-and-receive quota, all in
            // kilobytes.
            issueWarningQuotaKB = (int)searchResult.Properties["mDBStorageQuota"].Value;
        }
        if (searchResult.Properties.Contains("mDBOverQuotaLimit"))
        {
            prohibitSendQuotaKB = (int)searchResult.Properties["mDBOverQuotaLimit"].Value;
        }
        if (searchResult.Properties.Contains("mDBOverHardQuotaLimit"))
        {
            prohibitSendReceiveQuotaKB = (int)searchResult.Properties["mDBOverHardQuotaLimit"].Value;
        }
        if (searchResult.Properties.Contains("garbageCollPeriod"))
        {
            // garbageCollPeriod is kept as a count of seconds, and ExchangeMailboxDatabase turns
            // it into a TimeSpan.
            deletedItemRetentionSec = (int)searchResult.Properties["garbageCollPeriod"].Value;
        }
        if (searchResult.Properties.Contains("deletedItemFlags"))
        {
            // The integer flags are cast straight to the enum; when the attribute is absent the
            // field keeps the enum's default value.
            retentionValue = (DeletedItemRetentionValue)(int)searchResult.Properties["deletedItemFlags"].Value;
        }
    }

    public DN ServerDn => serverDN;

    public int? IssueWarningQuotaKB { get => issueWarningQuotaKB; set => issueWarningQuotaKB = value; }

    public int? ProhibitSendQuotaKB { get => prohibitSendQuotaKB; set => prohibitSendQuotaKB = value; }

    public int? ProhibitSendReceiveQuotaKB { get => prohibitSendReceiveQuotaKB; set => prohibitSendReceiveQuotaKB = value; }

    public int? DeletedItemRetentionSec { get => deletedItemRetentionSec; set => deletedItemRetentionSec = value; }

    public DeletedItemRetentionValue RetentionValue { get => retentionValue; set => retentionValue = value; }

    public override ExchangeConfigurationObject BuildObject(ExchangeConfigurationObject parentObject)
    {
        // A parent that is not an ExchangeServer throws InvalidCastException here.
        return BuildObject((ExchangeServer)parentObject);
    }

    public ExchangeMailboxDatabase BuildObject(ExchangeServer server)
    {
        return new ExchangeMailboxDatabase(this, server);
    }

    private readonly DN serverDN;
    private int? issueWarningQuotaKB;
    private int? prohibitSendQuotaKB;
    private int? prohibitSendReceiveQuotaKB;
    private int? deletedItemRetentionSec;
    private DeletedItemRetentionValue retentionValue;
}
