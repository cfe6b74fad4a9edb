namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
    using System;
    using System.Collections.Generic;

    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Common.Controls;
    using Daldalio.Adaxes.Web.Configuration.Exchange;

    /// <summary>
    /// Presenter for <see cref="_IMailboxUsageExchangeParametersEditor"/> view.
    /// </summary>
    internal class MailboxUsageExchangeParametersEditorPresenter
        : ExchangeParametersEditorPresenter
    {
        #region Subinterfaces

        /// <summary>
        /// Holds the three quota sizes and a choice to use the database defaults. Each quota has
        /// its own modification permission, set from the allowed operations.
        /// </summary>
        internal interface IStorageQuotasEditor
            : IWebControl
        {
            /// <summary>
            /// Gets or sets a value indicating whether [use defaults].
            /// </summary>
            /// <value><c>true</c> if [use defaults]; otherwise, <c>false</c>.</value>
            bool UseDefaults { get; set; }

            /// <summary>
            /// Gets or sets the issue warning quota.
            /// </summary>
            /// <value>The issue warning quota.</value>
            IAdmByteQuantifiedSize IssueWarningQuota { get; set; }

            /// <summary>
            /// Gets or sets the prohibit send quota.
            /// </summary>
            /// <value>The prohibit send quota.</value>
            IAdmByteQuantifiedSize ProhibitSendQuota { get; set; }

            /// <summary>
            /// Gets or sets the prohibit send receive quota.
            /// </summary>
            /// <value>The prohibit send receive quota.</value>
            IAdmByteQuantifiedSize ProhibitSendReceiveQuota { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [use database defaults allowed].
            /// </summary>
            /// <value><c>true</c> if [use database defaults allowed]; otherwise, <c>false</c>.</value>
            bool UseDatabaseDefaultsAllowed { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [issue warning quota modification allowed].
            /// </summary>
            /// <value>
            /// 	<c>true</c> if [issue warning quota modification allowed]; otherwise, <c>false</c>.
            /// </value>
            bool IssueWarningQuotaModificationAllowed { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [prohibit send quota modification allowed].
            /// </summary>
            /// <value>
            /// 	<c>true</c> if [prohibit send quota modification allowed]; otherwise, <c>false</c>.
            /// </value>
            bool ProhibitSendQuotaModificationAllowed { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [prohibit send receive quota modification allowed].
            /// </summary>
            /// <value>
            /// 	<c>true</c> if [prohibit send receive quota modification allowed]; otherwise, <c>false</c>.
            /// </value>
            bool ProhibitSendReceiveQuotaModificationAllowed { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether this instance is online mailbox.
            /// </summary>
            /// <value>
            /// 	<c>true</c> if this instance is online mailbox; otherwise, <c>false</c>.
            /// </value>
            bool IsOnlineMailbox { get; set; }
        }

        /// <summary>
        /// Holds the retention settings. "Until backup" and the day count have separate
        /// permissions, so either can be editable without the other.
        /// </summary>
        internal interface IDeletedItemRetentionEditor
            : IWebControl
        {
            /// <summary>
            /// Gets or sets a value indicating whether [use defaults].
            /// </summary>
            /// <value><c>true</c> if [use defaults]; otherwise, <c>false</c>.</value>
            bool UseDefaults { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [retain deleted items until backup].
            /// </summary>
            /// <value>
            /// 	<c>true</c> if [retain deleted items until backup]; otherwise, <c>false</c>.
            /// </value>
            bool RetainDeletedItemsUntilBackup { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [retention modification allowed].
            /// </summary>
            /// <value><c>true</c> if [retention modification allowed]; otherwise, <c>false</c>.</value>
            bool RetentionModificationAllowed { get; set; }

            /// <summary>
            /// Gets or sets the retain deleted items for days.
            /// </summary>
            /// <value>The retain deleted items for days.</value>
            int RetainDeletedItemsForDays { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [retain deleted items for days modification allowed].
            /// </summary>
            /// <value>
            /// 	<c>true</c> if [retain deleted items for days modification allowed]; otherwise, <c>false</c>.
            /// </value>
            bool RetainDeletedItemsForDaysModificationAllowed { get; set; }
        }

        /// <summary>
        /// View service interface.
        /// </summary>
        internal interface _IMailboxUsageExchangeParametersEditor
            : IExchangeParametersEditor
        {
            /// <summary>
            /// Gets the storage quotas panel.
            /// </summary>
            /// <value>The storage quotas panel.</value>
            IPanel StorageQuotasPanel { get; }

            /// <summary>
            /// Gets the deleted item retention panel.
            /// </summary>
            /// <value>The deleted item retention panel.</value>
            IPanel DeletedItemRetentionPanel { get; }

            /// <summary>
            /// Gets the storage quotas editor.
            /// </summary>
            /// <value>The storage quotas editor.</value>
            IStorageQuotasEditor StorageQuotasEditor { get; }

            /// <summary>
            /// Gets the deleted item retention editor.
            /// </summary>
            /// <value>The deleted item retention editor.</value>
            IDeletedItemRetentionEditor DeletedItemRetentionEditor { get; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MailboxUsageExchangeParametersEditorPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public MailboxUsageExchangeParametersEditorPresenter(_IMailboxUsageExchangeParametersEditor view)
            : base(view)
        {
        }

        /// <summary>
        /// Saves values from editors into parameters object.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected override void SaveToParametersCore(IAdmExchangeMailParameters parameters)
        {
            // Non-mailbox parameters have no storage quotas, so saving does nothing for them.
            var mailboxParameters = parameters as IAdmExchangeMailboxParameters;
            if (mailboxParameters == null)
            {
                return;
            }

            IAdmExchangeStorageQuotas storageQuotas = mailboxParameters.StorageQuotas;

            // Quotas are written only when the section is both shown and enabled. A hidden or
            // disabled editor leaves every stored quota unchanged.
            if (View.StorageQuotasPanel.Visible
                && View.StorageQuotasEditor.Enabled)
            {
                //set use default
                if (View.StorageQuotasEditor.UseDatabaseDefaultsAllowed)
                {
                    // The defaults flag is written only with the matching permission. Without it,
                    // the stored flag keeps its old value even if the checkbox shows something
                    // else.
                    storageQuotas.UseDatabaseQuotaDefaults
                        = View.StorageQuotasEditor.UseDefaults;
                }

                // Explicit quotas are written only when the editor is not set to use defaults.
                // With defaults on, the stored quota values are left as they were.
                if (!View.StorageQuotasEditor.UseDefaults)
                {
                    //set quotas
                    SetQuotas(storageQuotas);
                }
            }

            // Retention is saved only when its panel is visible. For the 2000 version that panel
            // is always hidden, so retention is never written.
            if (View.DeletedItemRetentionPanel.Visible)
            {
                if (View.DeletedItemRetentionEditor.RetentionModificationAllowed)
                {
                    // The defaults switch and "until backup" share one permission. "Until backup"
                    // is written only when defaults are turned off.
                    if (View.DeletedItemRetentionEditor.UseDefaults)
                    {
                        storageQuotas.UseDatabaseRetentionDefaults = true;
                    }
                    else
                    {
                        storageQuotas.UseDatabaseRetentionDefaults = false;
                        storageQuotas.RetainDeletedItemsUntilBackup
                            = View.DeletedItemRetentionEditor.RetainDeletedItemsUntilBackup;
                    }
                }

                // The day count has its own permission and is skipped while defaults are on. For
                // example, 14 days entered with defaults checked is not stored.
                if (View.DeletedItemRetentionEditor.RetainDeletedItemsForDaysModificationAllowed
                    && !View.DeletedItemRetentionEditor.UseDefaults)
                {
                    //set retain for
                    storageQuotas.RetainDeletedItemsFor
                        = View.DeletedItemRetentionEditor.RetainDeletedItemsForDays;
                }
            }
        }

        /// <summary>
        /// Configures the visibility.
        /// </summary>
        /// <param name="configurationElement">The configuration element.</param>
        /// <param name="mailParamsInfo">The mail params info.</param>
        protected override void ConfigureVisibility(ExchangePropertiesElement configurationElement
                                                                                , ExchangeParametersEditorPresenter.MailParametersInfo mailParamsInfo)
        {
            if (configurationElement == null)
            {
                throw new ArgumentNullException("configurationElement");
            }
            if (mailParamsInfo == null)
            {
                throw new ArgumentNullException("mailParamsInfo");
            }

            base.ConfigureVisibility(configurationElement, mailParamsInfo);

            ExchangePropertyMailboxUsageElement mailboxUsageElement
                = configurationElement.MailboxUsage;

            // Visibility of each section comes straight from the MailboxUsage configuration.
            // Version rules may hide retention afterwards.
            View.StorageQuotasPanel.Visible
                = mailboxUsageElement.StorageQuotasEnabled;
            View.DeletedItemRetentionPanel.Visible
                = mailboxUsageElement.DeletedItemsRetentionEnabled;
        }

        /// <summary>
        /// Applies the access control restrictions.
        /// </summary>
        /// <param name="allowedOperations">The allowed operations.</param>
        protected override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
        {
            if (allowedOperations == null)
            {
                throw new ArgumentNullException("allowedOperations");
            }

            base.ApplyAccessControlRestrictions(allowedOperations);

            //storage quotas
            View.StorageQuotasEditor.UseDatabaseDefaultsAllowed
                = allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_USE_DATABASE_QUOTA_DEFAULTS);

            // Each quota level is gated separately, so a user might change the warning quota but
            // not the prohibit-send limits.
            View.StorageQuotasEditor.IssueWarningQuotaModificationAllowed
                = allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_ISSUE_WARNING_QUOTA);

            View.StorageQuotasEditor.ProhibitSendQuotaModificationAllowed
                = allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_PROHIBIT_SEND_QUOTA);

            View.StorageQuotasEditor.ProhibitSendReceiveQuotaModificationAllowed
                = allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_PROHIBIT_SEND_RECEIVE_QUOTA);

            //retention
            View.DeletedItemRetentionEditor.RetentionModificationAllowed
                = allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_DELETED_ITEM_RETENTION);

            View.DeletedItemRetentionEditor.RetainDeletedItemsForDaysModificationAllowed
                = allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_RETAIN_DELETED_ITEMS_FOR);
        }

        /// <summary>
        /// Appliess the exchange version restrictions.
        /// </summary>
        /// <param name="exchangeVersion">The exchange version.</param>
        protected override void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion)
        {
            base.ApplyExchangeVersionRestrictions(exchangeVersion);

            // For the 2000 version the quota editor is marked as an online mailbox and retention
            // is hidden. Because of the enclosing check, the assignment below always sets true.
            if (exchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2000)
            {
                //storage
                View.StorageQuotasEditor.IsOnlineMailbox
                    = exchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2000;
                View.DeletedItemRetentionPanel.Visible = false;
            }
        }

        /// <summary>
        /// Loads parameters into an editor.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected override void LoadFromParametersCore(IAdmExchangeMailParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Non-mailbox parameters have no storage quotas, so loading does nothing for them.
            var mailboxParameters = parameters as IAdmExchangeMailboxParameters;
            if (mailboxParameters == null)
            {
                return;
            }

            // Every field is loaded whatever its visibility or permission, so a read-only or
            // hidden field still holds the stored value.
            IAdmExchangeStorageQuotas storageQuotas = mailboxParameters.StorageQuotas;

            //storage quotas
            View.StorageQuotasEditor.UseDefaults
                = storageQuotas.UseDatabaseQuotaDefaults;

            View.StorageQuotasEditor.IssueWarningQuota
                = storageQuotas.IssueWarningQuota;
            View.StorageQuotasEditor.ProhibitSendQuota
                = storageQuotas.ProhibitSendQuota;
            View.StorageQuotasEditor.ProhibitSendReceiveQuota
                = storageQuotas.ProhibitSendReceiveQuota;

            //retention
            View.DeletedItemRetentionEditor.UseDefaults
                = storageQuotas.UseDatabaseRetentionDefaults;

            View.DeletedItemRetentionEditor.RetainDeletedItemsForDays
                = storageQuotas.RetainDeletedItemsFor;
            View.DeletedItemRetentionEditor.RetainDeletedItemsUntilBackup
                = storageQuotas.RetainDeletedItemsUntilBackup;
        }

        /// <summary>
        /// Each quota is copied only with its own permission. Sizes the user may not change keep
        /// their stored values.
        /// </summary>
        private void SetQuotas(IAdmExchangeStorageQuotas storageQuotas)
        {
            if (View.StorageQuotasEditor.IssueWarningQuotaModificationAllowed)
            {
                storageQuotas.IssueWarningQuota = View.StorageQuotasEditor.IssueWarningQuota;
            }

            if (View.StorageQuotasEditor.ProhibitSendQuotaModificationAllowed)
            {
                storageQuotas.ProhibitSendQuota = View.StorageQuotasEditor.ProhibitSendQuota;
            }

            if (View.StorageQuotasEditor.ProhibitSendReceiveQuotaModificationAllowed)
            {
                storageQuotas.ProhibitSendReceiveQuota
                    = View.StorageQuotasEditor.ProhibitSendReceiveQuota;
            }
        }

        /// <summary>
        /// This narrows the base view to this screen's interface. The cast succeeds because the
        /// constructor only accepts this interface.
        /// </summary>
        protected new _IMailboxUsageExchangeParametersEditor View
        {
            get { return (_IMailboxUsageExchangeParametersEditor)base.View; }
        }
    }
}
