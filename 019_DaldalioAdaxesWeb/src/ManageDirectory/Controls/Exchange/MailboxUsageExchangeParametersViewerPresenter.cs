/*
 * Displays a mailbox's usage details in four panels: size usage, last logon, storage quotas, and
 * deleted-item retention. LoadParameters first sets panel visibility from the configuration
 * element. It stops there for parameters that are not mailbox parameters. Otherwise it fills only
 * the panels left visible. Usage info is read inside a try block, so a failure shows an error
 * panel in place of the size and logon data. Visibility and data filling share the view's Visible
 * flags as their only state, so ConfigureVisibility must run before the Fill methods.
 */
using System;
using System.Globalization;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	internal class MailboxUsageExchangeParametersViewerPresenter :
		ExchangeParametersViewerPresenter<MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer>
	{
		public MailboxUsageExchangeParametersViewerPresenter(MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer view) : base(view)
		{
		}

		public interface _IMailboxUsageExchangeParametersViewer : IExchangeParametersViewer
		{
			IPanel SizeUsagePanel { get; }
			ISizeUsageControl SizeUsageControl { get; }
			IPanel LastLogonPanel { get; }
			ITitlePanel LastLogonTitlePanel { get; }
			ITableRow LastLogonDateRow { get; }
			ILabel LastLogonDateTitleLabel { get; }
			ILabel LastLogonDateValueLabel { get; }
			ITableRow LoggedOnByRow { get; }
			ILabel LoggedOnByLabel { get; }
			ITableRow NeverLoggedRow { get; }
			IErrorMessagePanel UsageInfoErrorPanel { get; }

			IPanel StorageQuotasPanel { get; }
			IPanel StorageQuotasDefaultsPanel { get; }
			IPanel QuotasPanel { get; }
			ILabel IssueWarningLabel { get; }
			ILabel ProhibitSendLabel { get; }
			ILabel ProhibitSendReceiveLabel { get; }

			IPanel DeletedItemRetentionPanel { get; }
			IPanel RetentionPanel { get; }
			IExchangeStringPropertyRow KeepDeletedItemsRow { get; }
			IExchangeStringPropertyRow DontDeleteUntilBackupRow { get; }
			IExchangeStringPropertyRow DeletedItemRetentionDefaultsRow { get; }
		}

		public void LoadParameters(IAdmExchangeMailParameters parameters)
		{
			if (parameters == null)
				throw new ArgumentNullException("parameters");

			var mailboxUsageElement = View.ConfigurationElement.MailboxUsage;
			ConfigureVisibility(parameters, mailboxUsageElement);

			// For contacts, groups and other non-mailbox recipients, visibility may still have
			// been set above, but no data is filled.
			var mailboxParameters = parameters as IAdmExchangeMailboxParameters;
			if (mailboxParameters == null)
				return;

			FillMailboxUsageInfo(mailboxParameters);

			// Both the quotas panel and the retention panel read from the same StorageQuotas
			// object.
			var storageQuotas = mailboxParameters.StorageQuotas;
			if (View.StorageQuotasPanel.Visible)
				FillStorageQuotasPanel(storageQuotas);

			if (View.DeletedItemRetentionPanel.Visible)
				FillDeletedItemRetentionPanel(storageQuotas);
		}

		private void ConfigureVisibility(IAdmExchangeMailParameters parameters,
			ExchangePropertyMailboxUsageElement mailboxUsageElement)
		{
			// Only mailbox parameters change visibility. For other types, every panel keeps its
			// prior state.
			if (parameters is IAdmExchangeMailboxParameters)
			{
				View.SizeUsagePanel.Visible = mailboxUsageElement.UsageInfoEnabled;
				View.LastLogonPanel.Visible = mailboxUsageElement.LastLogonEnabled;
				View.StorageQuotasPanel.Visible = mailboxUsageElement.StorageQuotasEnabled;
				// Retention is also hidden on Exchange 2000, whatever the configuration says.
				View.DeletedItemRetentionPanel.Visible = mailboxUsageElement.DeletedItemsRetentionEnabled &&
					parameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2000;
			}
		}

		private void FillMailboxUsageInfo(IAdmExchangeMailboxParameters mailboxParameters)
		{
			// Returning early avoids reading UsageInfo when neither panel would show it.
			if (!View.SizeUsagePanel.Visible && !View.LastLogonPanel.Visible)
				return;

			try
			{
				IAdmExchangeMailboxUsageInfo usageInfo = mailboxParameters.UsageInfo;

				if (View.SizeUsagePanel.Visible)
					FillSizeUsageControl(usageInfo);

				if (View.LastLogonPanel.Visible)
					FillLastLogonPanel(usageInfo);
			}
			catch (Exception ex)
			{
				View.SizeUsageControl.Visible = false;
				View.LastLogonPanel.Visible = false;
				View.UsageInfoErrorPanel.Visible = true;
				View.UsageInfoErrorPanel.ErrorMessage = ex.Message;
			}
		}

		private void FillSizeUsageControl(IAdmExchangeMailboxUsageInfo usageInfo)
		{
			// A null quota leaves the control's existing TotalQuota or WarningQuota value
			// unchanged, rather than clearing it. Size and item count are always assigned.
			if (usageInfo.ProhibitSendQuota != null)
				View.SizeUsageControl.TotalQuota = usageInfo.ProhibitSendQuota;
			if (usageInfo.IssueWarningQuota != null)
				View.SizeUsageControl.WarningQuota = usageInfo.IssueWarningQuota;
			View.SizeUsageControl.UsedSize = usageInfo.Size;
			View.SizeUsageControl.TotalItemCount = usageInfo.TotalItemCount;
		}

		private void FillLastLogonPanel(IAdmExchangeMailboxUsageInfo usageInfo)
		{
			// DateTime.MinValue stands for "never logged on".
			if (usageInfo.LastLogonDate != DateTime.MinValue)
			{
				View.LastLogonDateTitleLabel.Text =
					DateTimeFormatter.GetPastIntervalFriendlyName(DateTime.Now, usageInfo.LastLogonDate);
				// If the formatter returns no friendly name, a whole-day count is used instead.
				// For example, a logon 10 days and 3 hours ago gives Days = 10 in the DaysAgo
				// string.
				if (string.IsNullOrEmpty(View.LastLogonDateTitleLabel.Text))
				{
					int diff = DateTime.Now.Subtract(usageInfo.LastLogonDate).Days;
					View.LastLogonDateTitleLabel.Text =
						string.Format(CultureInfo.CurrentCulture, Strings.DaysAgo, diff);
				}
				View.LastLogonDateValueLabel.Text =
					usageInfo.LastLogonDate.ToString("F", CultureInfo.CurrentCulture);
				View.LastLogonDateRow.Visible = true;
				View.LoggedOnByRow.Visible = true;
				// A missing user name is shown as N/A, and the row stays visible.
				if (string.IsNullOrEmpty(usageInfo.LastLogonUserName))
					View.LoggedOnByLabel.Text = Strings.NA;
				else
					View.LoggedOnByLabel.Text = usageInfo.LastLogonUserName;
				View.NeverLoggedRow.Visible = false;
			}
			else
			{
				View.LastLogonDateRow.Visible = false;
				View.LoggedOnByRow.Visible = false;
				View.NeverLoggedRow.Visible = true;
				// The title tip becomes the Never string in parentheses.
				View.LastLogonTitlePanel.Tip =
					string.Format(CultureInfo.CurrentCulture, "({0})", Strings.Never);
			}
		}

		private void FillStorageQuotasPanel(IAdmExchangeStorageQuotas storageQuotas)
		{
			// Only one of the two panels is set to visible here. The other one's Visible flag is
			// left unchanged.
			if (storageQuotas.UseDatabaseQuotaDefaults)
			{
				View.StorageQuotasDefaultsPanel.Visible = true;
			}
			else
			{
				View.QuotasPanel.Visible = true;

				IAdmByteQuantifiedSize issueWarning = storageQuotas.IssueWarningQuota;
				// Each quota is shown using its own ToString, or as "limit not set" when it is
				// null. The other two quotas follow the same rule.
				if (issueWarning != null)
					View.IssueWarningLabel.Text = issueWarning.ToString();
				else
					View.IssueWarningLabel.Text = Strings.LimitNotSet;

				IAdmByteQuantifiedSize prohibitSend = storageQuotas.ProhibitSendQuota;
				if (prohibitSend != null)
					View.ProhibitSendLabel.Text = prohibitSend.ToString();
				else
					View.ProhibitSendLabel.Text = Strings.LimitNotSet;

				IAdmByteQuantifiedSize prohibitSendReceive = storageQuotas.ProhibitSendReceiveQuota;
				if (prohibitSendReceive != null)
					View.ProhibitSendReceiveLabel.Text = prohibitSendReceive.ToString();
				else
					View.ProhibitSendReceiveLabel.Text = Strings.LimitNotSet;
			}
		}

		private void FillDeletedItemRetentionPanel(IAdmExchangeStorageQuotas storageQuotas)
		{
			if (storageQuotas.UseDatabaseRetentionDefaults)
			{
				// Database defaults replace both explicit rows.
				View.DeletedItemRetentionDefaultsRow.Visible = true;
				View.KeepDeletedItemsRow.Visible = false;
				View.DontDeleteUntilBackupRow.Visible = false;
			}
			else
			{
				// In this branch the two explicit rows get values, but their Visible flags are not
				// set, so they keep whatever state they already had.
				View.DeletedItemRetentionDefaultsRow.Visible = false;

				View.KeepDeletedItemsRow.Value =
					storageQuotas.RetainDeletedItemsFor.ToString(CultureInfo.InvariantCulture);
				View.DontDeleteUntilBackupRow.Value =
					storageQuotas.RetainDeletedItemsUntilBackup ? Strings.Yes : Strings.No;
			}
		}
	}
}
