/*
 * Builds mailbox usage figures for the recipient. It queries mailbox statistics by the GUID from
 * an earlier mailbox property set, and copies logon, size and item count when the query yields a
 * result. It then attaches the storage quotas, adding the database limits when a database is
 * known.
 */
using System;
using System.Globalization;
using System.Net.Mail;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
  internal abstract partial class AdmExchangeMailboxParametersBuilderBase : AdmExchangeMailParametersBuilder
  {
    protected AdmExchangeMailboxUsageInfo BuildMailboxUsageInfo(
      AdmExchangeStorageQuotas storageQuotas,
      MailboxPropertySet mailboxPropertySet)
    {
      var mailboxStatisticsCommand = new GetMailboxStatisticsCommand();

      mailboxStatisticsCommand.Archive = false;
      // The "D" format gives the 36-character hyphenated GUID form, written the same under any
      // culture.
      mailboxStatisticsCommand.Identity = mailboxPropertySet.Guid.ToString("D", CultureInfo.InvariantCulture);

      ApiAdapter.ExecuteIdentityPSCommand(mailboxStatisticsCommand, Operation.PureRecipient);

      var mailboxUsageInfo = new AdmExchangeMailboxUsageInfo();

      var propertySet = mailboxStatisticsCommand.ResultPropertySet;
      // With no statistics result the usage fields keep their defaults, but quotas are still set
      // below.
      if (propertySet != null)
      {
        mailboxUsageInfo.LastLogonDateInternal = propertySet.LastLogonTime;
        mailboxUsageInfo.LastLogonUserNameInternal = propertySet.LastLoggedOnUserAccount;
        mailboxUsageInfo.SizeInternal = ConvertToAdmByteQuantifiedSize(propertySet.TotalItemSize);
        mailboxUsageInfo.TotalItemCountInternal = propertySet.ItemCount;
      }

      if (this.mailboxDatabase != null)
      {
        mailboxUsageInfo.InitQuotas(
          storageQuotas,
          this.mailboxDatabase.IssueWarningQuota,
          this.mailboxDatabase.ProhibitSendQuota,
          this.mailboxDatabase.ProhibitSendReceiveQuota);
      }
      else
      {
        // No mailbox database known - don't initialize quotas.
        mailboxUsageInfo.InitQuotas(storageQuotas, null, null, null);
      }

      return mailboxUsageInfo;
    }
  }
}
