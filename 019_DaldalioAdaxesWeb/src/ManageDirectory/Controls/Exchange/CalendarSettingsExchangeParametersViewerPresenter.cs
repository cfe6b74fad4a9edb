using System;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// Presenter class for viewing mailbox CalendarSettings mail properties.
    /// </summary>
    public class CalendarSettingsExchangeParametersViewerPresenter :
        ExchangeParametersViewerPresenter<CalendarSettingsExchangeParametersViewerPresenter._ICalendarSettingsExchangeParametersViewer>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarSettingsExchangeParametersViewerPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public CalendarSettingsExchangeParametersViewerPresenter(
            _ICalendarSettingsExchangeParametersViewer view)
            : base(view)
        {
        }
        /// <summary>
        /// Loads the parameters that maintained by the presenter.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public void LoadParameters(IAdmExchangeMailParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            IAdmExchangeMailboxParameters mailboxParameters = parameters as IAdmExchangeMailboxParameters;
            if (mailboxParameters == null)
            {
                return;
            }

            IAdmExchangeMailboxCalendarSettings settings = mailboxParameters.CalendarSettings;

            // Same rule as the editor: any mode other than NONE counts as enabled.
            bool enabled = settings.AutomateProcessing != ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM.ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_NONE;
            // The detail rows are filled only when processing is on; otherwise they keep their
            // previous values but stay hidden.
            if (enabled)
            {
                View.DisabledCalendarAttendantPanel.Visible = false;
                View.EnabledCalendarAttendantPanel.Visible = true;

                View.ForwardedMeetingNotificationsRow.Value = 
                    settings.RemoveForwardedMeetingNotifications;

                View.RemoveOldMeetingMessagesRow.Value =
                    settings.RemoveOldMeetingMessages;                

                View.AddNewRequestsTentativelyRow.Value =
                    settings.AddNewRequestsTentatively;

                View.ProcessExternalMeetingMessagesRow.Value = 
                    settings.ProcessExternalMeetingMessages;
            }
            else
            {
                View.DisabledCalendarAttendantPanel.Visible = true;
                View.EnabledCalendarAttendantPanel.Visible = false;
            }
        }
        /// <summary>
        /// Interface for mailbox CalendarSettings properties specific view.
        /// </summary>
        public interface _ICalendarSettingsExchangeParametersViewer : IExchangeParametersViewer
        {
            /// <summary>
            /// Gets the disabled calendar attendant panel.
            /// </summary>
            /// <value>
            /// The disabled calendar attendant panel.
            /// </value>
            new IPanel DisabledCalendarAttendantPanel { get; }
            /// <summary>
            /// Gets the enabled calendar attendant panel.
            /// </summary>
            /// <value>
            /// The enabled calendar attendant panel.
            /// </value>
            new IPanel EnabledCalendarAttendantPanel { get; }
            /// <summary>
            /// Gets the forwarded meeting notifications row.
            /// </summary>
            /// <value>
            /// The forwarded meeting notifications row.
            /// </value>
            new IExchangeBooleanPropertyRow ForwardedMeetingNotificationsRow { get; }
            /// <summary>
            /// Gets the remove old meeting messages row.
            /// </summary>
            /// <value>
            /// The remove old meeting messages row.
            /// </value>
            new IExchangeBooleanPropertyRow RemoveOldMeetingMessagesRow { get; }
            /// <summary>
            /// Gets the add new requests tentatively row.
            /// </summary>
            /// <value>
            /// The add new requests tentatively row.
            /// </value>
            new IExchangeBooleanPropertyRow AddNewRequestsTentativelyRow { get; }
            /// <summary>
            /// Gets the process external meeting messages row.
            /// </summary>
            /// <value>
            /// The process external meeting messages row.
            /// </value>
            new IExchangeBooleanPropertyRow ProcessExternalMeetingMessagesRow { get; }
        }
    }
}
