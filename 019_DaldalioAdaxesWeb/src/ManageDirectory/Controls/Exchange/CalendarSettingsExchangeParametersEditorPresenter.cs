using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// Presenter class for editing mailbox calendar settings.
    /// </summary>
    public class CalendarSettingsExchangeParametersEditorPresenter : 
        ExchangeParametersEditorPresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarSettingsExchangeParametersEditorPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public CalendarSettingsExchangeParametersEditorPresenter(
            _ICalendarSettingsExchangeParametersEditor view)
            : base(view)
        {
        }
        /// <summary>
        /// Loads the information from the specified parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected override void LoadFromParametersCore(IAdmExchangeMailParameters parameters)
        {
            IAdmExchangeMailboxParameters mailboxParameters = parameters as IAdmExchangeMailboxParameters;
            if (mailboxParameters == null)
            {
                return;
            }

            IAdmExchangeMailboxCalendarSettings settings = mailboxParameters.CalendarSettings;
            
            // Any processing mode other than NONE counts as enabled for the single attendant
            // checkbox.
            bool enabled = settings.AutomateProcessing != ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM.ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_NONE;
            View.CalendarAttendantCheckBox.Checked = enabled;

            View.RemoveForwardedMeetingNotificationsCheckBox.Checked = settings.RemoveForwardedMeetingNotifications;
            View.RemoveOldMeetingMessagesCheckBox.Checked = settings.RemoveOldMeetingMessages;
            View.AddNewRequestsTentativelyCheckBox.Checked = settings.AddNewRequestsTentatively;
            View.ProcessExternalMeetingMessagesCheckBox.Checked = settings.ProcessExternalMeetingMessages;
        }

        /// <summary>
        /// Saves the information to the specified parameters.
        /// </summary>
        /// <param name="parameters">The mailbox parameters.</param>
        protected override void SaveToParametersCore(IAdmExchangeMailParameters parameters)
        {
            IAdmExchangeMailboxParameters mailboxParameters = parameters as IAdmExchangeMailboxParameters;
            if (mailboxParameters == null)
            {
                return;
            }

            IAdmExchangeMailboxCalendarSettings settings = mailboxParameters.CalendarSettings;

            // A disabled checkbox means the user lacks the right to change calendar options, so
            // nothing is written.
            if (View.CalendarAttendantCheckBox.Enabled)
            {
                // A checked box always saves AUTOUPDATE, so any other non-NONE mode the mailbox
                // had is replaced.
                settings.AutomateProcessing = View.CalendarAttendantCheckBox.Checked ?
                    ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM.ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_AUTOUPDATE :
                    ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM.ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_NONE;

                // With processing turned off, the detail options keep their stored values rather
                // than the checkbox states.
                if (View.CalendarAttendantCheckBox.Checked)
                {
                    settings.RemoveForwardedMeetingNotifications = View.RemoveForwardedMeetingNotificationsCheckBox.Checked;
                    settings.RemoveOldMeetingMessages = View.RemoveOldMeetingMessagesCheckBox.Checked;
                    settings.AddNewRequestsTentatively = View.AddNewRequestsTentativelyCheckBox.Checked;
                    settings.ProcessExternalMeetingMessages = View.ProcessExternalMeetingMessagesCheckBox.Checked;
                }
            }
            
            // The settings object is assigned back so the changes are saved with the parameters.
            mailboxParameters.CalendarSettings = settings;
        }

        /// <summary>
        /// Configures the visibility (of the view contorols) according to configuration element.
        /// </summary>
        /// <param name="configurationElement">The configuration element.</param>
        /// <param name="mailParamsInfo">The mail params info.</param>
        /// <exception cref="ArgumentNullException">
        /// Occurs when <paramref name="configurationElement"/> or <paramref name="mailParamsInfo"/> parameter is null
        /// </exception>
        protected override void ConfigureVisibility(
            Configuration.Exchange.ExchangePropertiesElement configurationElement,
            MailParametersInfo mailParamsInfo)
        {
            if (configurationElement == null)
            {
                throw new ArgumentNullException("configurationElement");
            }

            if (mailParamsInfo == null)
            {
                throw new ArgumentNullException("mailParamsInfo");
            }

            base.ConfigureVisibility(
                configurationElement, mailParamsInfo);            

            ExchangePropertyGroupElement groupElement = configurationElement.CalendarSettings;

            // A single group flag shows or hides all five checkboxes together.
            View.CalendarAttendantCheckBox.Visible = groupElement.Enabled;
            View.RemoveForwardedMeetingNotificationsCheckBox.Visible = groupElement.Enabled;
            View.RemoveOldMeetingMessagesCheckBox.Visible = groupElement.Enabled;
            View.AddNewRequestsTentativelyCheckBox.Visible = groupElement.Enabled;
            View.ProcessExternalMeetingMessagesCheckBox.Visible = groupElement.Enabled;
        }

        /// <summary>
        /// Applies the access control restrictions.
        /// </summary>
        /// <param name="allowedOperations">The exchange operations allowed.</param>
        /// <exception cref="ArgumentNullException">
        /// Occurs when <paramref name="allowedOperations"/> parameter is null
        /// </exception>
        protected override void ApplyAccessControlRestrictions(
            HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
        {
            if (allowedOperations == null)
            {
                throw new ArgumentNullException("allowedOperations");
            }

            base.ApplyAccessControlRestrictions(allowedOperations);

            // Only disables controls; it never re-enables them, so a disable made elsewhere stays
            // in effect.
            if (!allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_CALENDAR_SETTINGS))
            {
                View.CalendarAttendantCheckBox.Enabled = false;
                View.RemoveForwardedMeetingNotificationsCheckBox.Enabled = false;
                View.RemoveOldMeetingMessagesCheckBox.Enabled = false;
                View.AddNewRequestsTentativelyCheckBox.Enabled = false;
                View.ProcessExternalMeetingMessagesCheckBox.Enabled = false;
            }
        }
        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <value>The view.</value>
        protected new _ICalendarSettingsExchangeParametersEditor View
        {
            get { return (_ICalendarSettingsExchangeParametersEditor)base.View; }
        }

        /// <summary>
        /// Represents add/edit Exchange mailbox properties specific view.
        /// </summary>
        public interface _ICalendarSettingsExchangeParametersEditor : IExchangeParametersEditor
        {
            /// <summary>
            /// Gets the resource booking attendant.
            /// </summary>
            /// <value>
            /// The resource booking attendant.
            /// </value>
            new ICheckBox CalendarAttendantCheckBox { get; }
            /// <summary>
            /// Gets the remove forwarded meeting notifications.
            /// </summary>
            /// <value>
            /// The remove forwarded meeting notifications.
            /// </value>
            new ICheckBox RemoveForwardedMeetingNotificationsCheckBox { get; }
            /// <summary>
            /// Gets the remove old meeting messages.
            /// </summary>
            /// <value>
            /// The remove old meeting messages.
            /// </value>
            new ICheckBox RemoveOldMeetingMessagesCheckBox { get; }
            /// <summary>
            /// Gets the add new requests tentatively.
            /// </summary>
            /// <value>
            /// The add new requests tentatively.
            /// </value>
            new ICheckBox AddNewRequestsTentativelyCheckBox { get; }
            /// <summary>
            /// Gets the process external meeting messages.
            /// </summary>
            /// <value>
            /// The process external meeting messages.
            /// </value>
            new ICheckBox ProcessExternalMeetingMessagesCheckBox { get; }
        }
    }
}
