/*
 * Shows a recipient's Exchange message approval (moderation) settings in a read-only view.
 * LoadParameters first applies the view's configuration element to decide which rows are visible:
 * moderators, the list of senders who bypass moderation, and notifications. It then reads the
 * moderation settings from the mail flow parameters and fills the rows. That order matters,
 * because FillParameters checks each row's Visible flag to skip the directory lookups for hidden
 * rows. When moderation is off, only the "disabled" panel is shown and no row is filled.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
    internal class MessageApprovalExchangeParametersViewerPresenter : ExchangeParametersViewerPresenter<MessageApprovalExchangeParametersViewerPresenter._IMessageApprovalExchangeParametersViewer>
    {
        /// <summary>
        /// View contract for this presenter: two mutually exclusive panels, three configurable
        /// rows, and a settable notification value that FillParameters writes only when its row is
        /// visible.
        /// </summary>
        public interface _IMessageApprovalExchangeParametersViewer : IExchangeParametersViewer
        {
            IPanel EnabledMessageApprovalPanel { get; }
            IPanel DisabledMessageApprovalPanel { get; }

            ITableRow ModeratorsRow { get; }
            IDirectoryObjectIconLinkList ModeratorsLinkList { get; }

            ITableRow BypassModerationRow { get; }
            IDirectoryObjectIconLinkList BypassModerationLinkList { get; }

            ITableRow NotificationRow { get; }
            ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM Notification { get; set; }
        }

        public MessageApprovalExchangeParametersViewerPresenter(_IMessageApprovalExchangeParametersViewer view)
            : base(view)
        {
        }

        /// <summary>
        /// Throws on null parameters. A non-null argument is dereferenced down to
        /// MailFlowSettings.MessageModeration with no further null checks.
        /// </summary>
        public void LoadParameters(IAdmExchangeMailParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            ExchangePropertyMessageApprovalElement messageApprovalElement = View.ConfigurationElement.MessageApproval;
            // Must run before FillParameters, which reads the Visible flags set here.
            ConfigVisibility(messageApprovalElement);

            IAdmExchangeMailFlowSettings mailFlowSettings = parameters.MailFlowSettings;
            IAdmExchangeMessageModeration moderationSettings = mailFlowSettings.MessageModeration;
            FillParameters(moderationSettings);
        }

        private void ConfigVisibility(ExchangePropertyMessageApprovalElement messageApprovalElement)
        {
            View.ModeratorsRow.Visible = messageApprovalElement.ModeratorsEnabled;
            View.BypassModerationRow.Visible = messageApprovalElement.DontRequireMsgApprovalEnabled;
            View.NotificationRow.Visible = messageApprovalElement.NotificationsEnabled;
        }

        /// <summary>
        /// Leaves exactly one of the two panels visible. For example, ModerationEnabled=false shows
        /// DisabledMessageApprovalPanel and leaves the row contents untouched.
        /// </summary>
        private void FillParameters(IAdmExchangeMessageModeration moderationSettings)
        {
            if (moderationSettings.ModerationEnabled)
            {
                View.EnabledMessageApprovalPanel.Visible = true;
                View.DisabledMessageApprovalPanel.Visible = false;

                if (View.ModeratorsRow.Visible)
                {
                    // Turns the moderators value into references the icon link list can render.
                    // BypassModerationFrom is handled the same way below.
                    DirectoryObjectReference[] referenceList =
                        DirectoryObjectReference.GetDirectoryObjectReferences(moderationSettings.ModeratedBy);
                    View.ModeratorsLinkList.DisplayItems(referenceList);
                }
                if (View.BypassModerationRow.Visible)
                {
                    DirectoryObjectReference[] referenceList =
                        DirectoryObjectReference.GetDirectoryObjectReferences(moderationSettings.BypassModerationFrom);
                    View.BypassModerationLinkList.DisplayItems(referenceList);
                }
                if (View.NotificationRow.Visible)
                {
                    View.Notification = moderationSettings.SendModerationNotificationType;
                }
            }
            else
            {
                View.EnabledMessageApprovalPanel.Visible = false;
                View.DisabledMessageApprovalPanel.Visible = true;
            }
        }
    }
}
