/*
 * Fills a storage quota object from a mailbox property set and the recipient's directory data.
 * Quota limits come from the mailbox itself, or from the mailbox database as default values when
 * the mailbox follows database defaults. Deleted item retention is chosen the same way, switched
 * by the recipient's deletedItemFlags attribute. Without a known database, the default branches
 * set only the use-defaults flags.
 */
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
  internal abstract partial class AdmExchangeMailboxParametersBuilderBase : AdmExchangeMailParametersBuilder
  {
    protected void InitStorageQuotas(MailboxPropertySet mailboxPropertySet, AdmExchangeStorageQuotas storageQuotas)
    {
      storageQuotas.UseDatabaseQuotaDefaults = mailboxPropertySet.UseDatabaseQuotaDefaults;
      if (storageQuotas.UseDatabaseQuotaDefaults)
      {
        if (this.mailboxDatabase != null)
        {
          storageQuotas.IssueWarningQuotaDefaultValue = this.mailboxDatabase.IssueWarningQuota;
          storageQuotas.ProhibitSendQuotaDefaultValue = this.mailboxDatabase.ProhibitSendQuota;
          storageQuotas.ProhibitSendReceiveQuotaDefaultValue = this.mailboxDatabase.ProhibitSendReceiveQuota;
        }
      }
      else
      {
        storageQuotas.IssueWarningQuotaInternal =
          ConvertToAdmByteQuantifiedSize(mailboxPropertySet.IssueWarningQuota);

        storageQuotas.ProhibitSendQuotaInternal =
          ConvertToAdmByteQuantifiedSize(mailboxPropertySet.ProhibitSendQuota);

        storageQuotas.ProhibitSendReceiveQuotaInternal =
          ConvertToAdmByteQuantifiedSize(mailboxPropertySet.ProhibitSendReceiveQuota);
      }

      // A value of 0, which is also passed as the fallback, selects the database retention
      // defaults; any other value uses the mailbox's own settings.
      if (AdsiHelper.GetAttributeValue<int>(Operation.PureRecipient, "deletedItemFlags", 0, false) ==
          0)
      {
        storageQuotas.UseDatabaseRetentionDefaults = true;
        
        if (this.mailboxDatabase != null)
        {
          if (this.mailboxDatabase.DeletedItemRetention.HasValue)
          {
            // The cast truncates, so a retention of 14.5 days becomes 14.
            storageQuotas.RetainDeletedItemsForDefaultValue =
              (int) this.mailboxDatabase.DeletedItemRetention.Value.TotalDays;
          }
                 
          storageQuotas.DeletedItemRetentionDefaultValue = this.mailboxDatabase.RetentionValue;
        }
      }
      else
      {
        storageQuotas.UseDatabaseRetentionDefaults = false;

        // When the mailbox reports no retention period, the internal value is left unchanged.
        if (mailboxPropertySet.RetainDeletedItemsFor.HasValue)
          storageQuotas.RetainDeletedItemsForInternal = 
            (int) mailboxPropertySet.RetainDeletedItemsFor.Value.TotalDays;

        storageQuotas.RetainDeletedItemsUntilBackup = mailboxPropertySet.RetainDeletedItemsUntilBackup;
      }
    }
  }
}
