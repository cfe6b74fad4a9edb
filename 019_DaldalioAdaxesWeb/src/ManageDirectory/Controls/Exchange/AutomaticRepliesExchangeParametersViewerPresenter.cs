using System;
using System.Globalization;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// Presenter class for viewing mailbox AutoReplies mail properties.
    /// </summary>
    internal class AutomaticRepliesExchangeParametersViewerPresenter :
        ExchangeParametersViewerPresenter<AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutomaticRepliesExchangeParametersViewerPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public AutomaticRepliesExchangeParametersViewerPresenter(
            _IAutomaticRepliesExchangeParametersViewer view)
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

            // Unlike the editor, this path has no default, so the view must supply a configuration
            // element.
            ExchangePropertyAutomaticRepliesElement autoRepliesElement =
                View.ConfigurationElement.AutomaticRepliesSettings;

            // Visibility must be set before filling, because the Fill methods check the Visible
            // flags to decide what to populate.
            ConfigVisibility(autoRepliesElement);

            IAdmExchangeMailboxAutoReplyConfiguration oofParameters = mailboxParameters.AutoReplyConfiguration;
            FillAutoReplies(oofParameters);
        }
        /// <summary>
        /// Configures the visibility.
        /// </summary>
        /// <param name="autoRepliesElement">The auto replies element.</param>
        private void ConfigVisibility(ExchangePropertyAutomaticRepliesElement autoRepliesElement)
        {
            View.DateRangeLabel.Visible = autoRepliesElement.TimePeriodEnabled;
            View.InsideOrgPanel.Visible = autoRepliesElement.InsideMyOrganisationEnabled;
            View.OutsideOrgPanel.Visible = autoRepliesElement.OutsideMyOrganisationEnabled;
        }

        /// <summary>
        /// Fills AutoReply properties for the current recipient.
        /// </summary>
        /// <param name="oofParameters">The AutoReply parameters to show.</param>
        private void FillAutoReplies(IAdmExchangeMailboxAutoReplyConfiguration oofParameters)
        {
            ADM_EXCHANGE_OOFSTATETYPE_ENUM replySate = oofParameters.AutoReplyState;

            // A state outside these three cases leaves both panels as they were.
            switch (replySate)
            {
                case ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_DISABLED:
                    View.DisabledOofPanel.Visible = true;
                    View.EnabledOofPanel.Visible = false;
                    break;
                case ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_ENABLED:
                    View.DisabledOofPanel.Visible = false;
                    View.EnabledOofPanel.Visible = true;
                    // A null argument makes the label show the no-date-range text, since
                    // unscheduled replies have no period.
                    FillTimePeriod(null);
                    FillInsideOrgMessage(oofParameters);
                    FillOutsideOrgMessage(oofParameters);
                    break;
                case ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_SCHEDULED:
                    View.DisabledOofPanel.Visible = false;
                    View.EnabledOofPanel.Visible = true;
                    FillTimePeriod(oofParameters);
                    FillInsideOrgMessage(oofParameters);
                    FillOutsideOrgMessage(oofParameters);
                    break;
            }
        }
        /// <summary>
        /// Fills the message to show for the Inside my Organization...
        /// </summary>
        /// <param name="oofParameters">The AutoReply parameters to show.</param>
        private void FillInsideOrgMessage(IAdmExchangeMailboxAutoReplyConfiguration oofParameters)
        {
            // Hidden sections are not filled, so their text is never read from the configuration.
            if (View.InsideOrgPanel.Visible)
            { 
                View.InsideOrgMsgLabel.Text = oofParameters.InternalMessage;
            }
        }
        /// <summary>
        /// Fills the message to show for the Outside my Organization...
        /// </summary>
        /// <param name="oofParameters">The AutoReply parameters to show.</param>
        private void FillOutsideOrgMessage(IAdmExchangeMailboxAutoReplyConfiguration oofParameters)
        {
            if (View.OutsideOrgPanel.Visible)
            {
                ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM state = oofParameters.ExternalAudience;
                View.ExternalAudience = state;            

                // With audience NONE no external reply goes out, so the message is hidden and a
                // tip is shown in its place.
                if (state != ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_NONE)
                {
                    View.OutsideOrgMsgLabel.Text = oofParameters.ExternalMessage;

                    View.OutsideOrgSeparatorPanel.Visible = false;
                    View.OutsideOrgTitleTipPanel.Visible = false;
                }
                else
                {
                    View.OutsideOrgSeparatorPanel.Visible = true;
                    View.AutoReplyToPanel.Visible = false;
                    View.OutsideOrgMsgPanel.Visible = false;
                    View.OutsideOrgTitleTipPanel.Visible = true;
                }
            }
        }

        /// <summary>
        /// Fills the time period info.
        /// </summary>
        /// <param name="oofParameters">The AutoReply parameters to show.</param>
        private void FillTimePeriod(IAdmExchangeMailboxAutoReplyConfiguration oofParameters)
        {
            if (View.DateRangeLabel.Visible)
            {
                if (oofParameters == null)
                {
                    View.DateRangeLabel.Text = String.Format("({0})", Resources.Strings.WithNoDateRange);
                    return;
                }

                object start = oofParameters.StartTime;
                object end = oofParameters.EndTime;

                DateTime startTime = new DateTime();
                DateTime endTime = new DateTime();

                // Both ends must be present; if either is missing, both stay MinValue and the
                // no-date-range text is shown.
                if (start != null && end != null)
                {
                    startTime = (DateTime)start;
                    endTime = (DateTime)end;
                }

                string startString = null;
                string endString = null;

                // MinValue marks an unset time, so no string is produced for it.
                if (startTime != DateTime.MinValue)
                {
                    startString = startTime.ToString(HtmlUtils.GetDateFormat(),
                        System.Globalization.CultureInfo.CurrentCulture);
                }
                if (endTime != DateTime.MinValue)
                {
                    endString = endTime.ToString(HtmlUtils.GetDateFormat(),
                        CultureInfo.CurrentCulture);
                }                

                // A range is shown only when both ends are known, e.g. "(start - end)"; otherwise
                // the no-date-range text is shown.
                if (!String.IsNullOrEmpty(startString) && !String.IsNullOrEmpty(endString))
                {
                    View.DateRangeLabel.Text = String.Format("({0} - {1})", startString, endString);
                }
                else
                {
                    View.DateRangeLabel.Text = String.Format("({0})", Resources.Strings.WithNoDateRange);
                }
            }            
        }
        /// <summary>
        /// Interface for mailbox AutoReply properties specific view.
        /// </summary>
        public interface _IAutomaticRepliesExchangeParametersViewer : IExchangeParametersViewer
        {
            /// <summary>
            /// Gets Disabled part of AutoReply panel.
            /// </summary>
            /// <value>
            /// Disabled part of AutoReply panel.
            /// </value>
            new IPanel DisabledOofPanel { get; }
            /// <summary>
            /// Gets Enabled part of AutoReply panel.
            /// </summary>
            /// <value>
            /// Enabled part of AutoReply panel.
            /// </value>
            new IPanel EnabledOofPanel { get; }
            /// <summary>
            /// Gets the date range label.
            /// </summary>
            /// <value>
            /// Label for AutoReply time period.
            /// </value>
            new ILabel DateRangeLabel { get; }
            /// <summary>
            /// Gets the panel for "Inside My Organization".
            /// </summary>
            /// <value>
            /// The panel for "Inside My Organization"
            /// </value>
            new IPanel InsideOrgPanel { get; }
            /// <summary>
            /// Gets the panel for "Outside My Organization" labels and tip.
            /// </summary>
            /// <value>
            /// The panel for "Outside My Organization" lablels and tip.
            /// </value>
            new IPanel OutsideOrgTitleTipPanel { get; }
            /// <summary>
            /// Gets the label for the inside organization message.
            /// </summary>
            /// <value>
            /// The label for the inisde organization message.
            /// </value>
            new ILabel InsideOrgMsgLabel { get; }
            /// <summary>
            /// Gets the panel for "Outside My Organization" part.
            /// </summary>
            /// <value>
            /// The panel for "Outside My Organization" part.
            /// </value>
            new IPanel OutsideOrgPanel { get; }
            /// <summary>
            /// Gets the panel for AutoReplyTo part.
            /// </summary>
            /// <value>
            /// The panel for AutoReplyTo part.
            /// </value>
            new IPanel AutoReplyToPanel { get; }
            /// <summary>
            /// Sets the value of external audience combo box.
            /// </summary>
            /// <value>
            /// The value of external audience combo box.
            /// </value>
            new ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM ExternalAudience { set; }
            /// <summary>
            /// Gets the panel with outside organisation message.
            /// </summary>
            /// <value>
            /// The panel with outside organisation message.
            /// </value>
            new IPanel OutsideOrgMsgPanel { get; }
            /// <summary>
            /// Gets the outside organisation message.
            /// </summary>
            /// <value>
            /// The outside organisation message.
            /// </value>
            new ILabel OutsideOrgMsgLabel { get; }
            /// <summary>
            /// Gets the panel for separator.
            /// </summary>
            /// <value>
            /// The separator panel.
            /// </value>
            new IPanel OutsideOrgSeparatorPanel { get; }
        }
    }
}
