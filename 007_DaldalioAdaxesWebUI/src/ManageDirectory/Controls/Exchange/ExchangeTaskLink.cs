using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// A panel that represents <see cref="ExchangeTask"/>.
	/// </summary>
	public class ExchangeTaskLink : Panel, INamingContainer, IExchangeTaskLink,
		Daldalio.Adaxes.Web.Common.Controls.IPanel,
		Daldalio.Adaxes.Web.Common.Controls.IWebControl,
		Daldalio.Adaxes.Web.Common.Controls.IControl
	{
		#region Fields

		private const string DefaultCssClass = "exTaskLink";
	
		private ExchangeTaskIcon icon;
		private LinkButton linkButton;

		#endregion

        /// <summary>
        /// A single shared key lets all Click handlers live in the control's EventHandlerList
        /// instead of a field per instance.
        /// </summary>
        private static readonly object ClickEventKey = new object();

        /// <summary>
        /// Adds or removes event-handlers for the <see cref="Click"/> event.
        /// </summary>
        public event EventHandler Click
        {
            add { Events.AddHandler(ClickEventKey, value); }
            remove { Events.RemoveHandler(ClickEventKey, value); }
        }

        /// <summary>
        /// The explicit interface events forward to the Control lifecycle events, so handlers
        /// attached through the interface fire in the normal page life cycle.
        /// </summary>
        event EventHandler Daldalio.Adaxes.Web.Common.Controls.IControl.Init
        {
            add { Init += value; }
            remove { Init -= value; }
        }

        event EventHandler Daldalio.Adaxes.Web.Common.Controls.IControl.Load
        {
            add { Load += value; }
            remove { Load -= value; }
        }

        event EventHandler Daldalio.Adaxes.Web.Common.Controls.IControl.PreRender
        {
            add { PreRender += value; }
            remove { PreRender -= value; }
        }

        #region Properties

		/// <summary>
		/// Gets or sets the type of Microsoft Exchange task.
		/// </summary>
		public ExchangeTask ExchangeTask
		{
			get { return Icon.ExchangeTask; }
			set 
			{
				Icon.ExchangeTask = value;
				LinkButton.Text = GetExchangeTaskDisplayName(value);
			}
		}

		/// <summary>
		/// Gets or sets the text on the link button.
		/// </summary>
		[Localizable(true)]
		public string Text
		{
			get { return LinkButton.Text; }
			set { LinkButton.Text = value; }
		}

		#endregion

		#region Control methods overrides

		#region Initialization

		/// <summary>
		/// Overrides the <see cref="Panel.OnInit"/> method.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> object that contains the event data.
		/// </param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Wired in OnInit so the handler exists before postback events are raised; attaching
			// later would miss clicks from the previous request.
			LinkButton.Click += LinkButton_Click;
		}

		#endregion 

		#region Pre-render

		/// <summary>
		/// Overrides the <see cref="Panel.OnPreRender"/> method to set link confirmation for 
		/// <see cref="ExchangeTask.DeleteMailbox"/>, <see cref="ExchangeTask.MailDisable"/>
		/// and <see cref="ExchangeTask.RemoveExchangeAttributes"/> tasks.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> object that contains the event data.
		/// </param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Runs in pre-render so the confirmation reflects the task value set at any point
			// before rendering.
			SetLinkConfirmation();
		}

		#endregion

		#region Child controls creation

		/// <summary>
		/// Overrides the <see cref="Panel.CreateChildControls"/> method.
		/// </summary>
		protected override void CreateChildControls()
		{
			// create an icon
			icon = new ExchangeTaskIcon();
			Controls.Add(icon);

			// create link button
			linkButton = new LinkButton();
			Controls.Add(linkButton);

			// A fixed ID keeps the link's unique ID stable across postbacks, which the postback
			// needs to find the control that raised Click.
			linkButton.ID = "Link";
		}

		#endregion

		#region CSS class

		/// <summary>
		/// Overrides the <see cref="Panel.BuildCssClass"/> method to add the default CSS class.
		/// </summary>
		/// <param name="cssClassBuilder">The builder of the CSS class string.</param>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);

			// The default class is added after the base classes, so callers' classes are kept.
			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
		}

		#endregion

		#endregion

		#region Child controls

		private ExchangeTaskIcon Icon
		{
			get 
			{
				// Both accessors create the children on demand, so ExchangeTask and Text can be
				// set before the control joins the page.
				EnsureChildControls();
				return icon;
			}
		}

		private LinkButton LinkButton
		{
			get 
			{
				EnsureChildControls();
				return linkButton;
			}
		}

		#endregion

        #region Click event handling

        /// <summary>
        /// Raises the <see cref="Click"/> event.
        /// </summary>
        /// <param name="args">
        /// An <see cref="System.EventArgs"/> object that contains the event data.
        /// </param>
        protected virtual void OnClick(EventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            // The handler is null when nothing subscribed, so raising with no listeners does
            // nothing.
            var handler = Events[ClickEventKey] as EventHandler;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Every task needs a case here; a task with no case makes the ExchangeTask setter throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string GetExchangeTaskDisplayName
            (ExchangeTask exchangeTask)
        {
            switch (exchangeTask)
            {
                case ExchangeTask.CreateMailbox:
                    return global::Resources.ManageDirectoryStrings.CreateMailbox;
                case ExchangeTask.DeleteMailbox:
                    return global::Resources.ManageDirectoryStrings.DeleteMailbox;
                case ExchangeTask.MailEnable:
                    return
                        global::Resources.ManageDirectoryStrings.
                            EstablishEmailAddress;
                case ExchangeTask.GroupMailEnable:
                    return
                        global::Resources.ManageDirectoryStrings.
                            EstablishEmailAddressOnGroup;
                case ExchangeTask.MailDisable:
                    // MailDisable is shown with the DeleteEmailAddresses caption, not a caption
                    // named after the task.
                    return
                        global::Resources.ManageDirectoryStrings.DeleteEmailAddresses;
                case ExchangeTask.RemoveExchangeAttributes:
                    return
                        global::Resources.ManageDirectoryStrings.
                            RemoveExchangeAttributes;
                case ExchangeTask.MoveMailbox:
                    return global::Resources.ManageDirectoryStrings.MoveExchangeMailbox;
                case ExchangeTask.EditExchangeProperties:
                    return global::Resources.ManageDirectoryStrings.ExchangeProperties;
                default:
                    throw new ArgumentOutOfRangeException("exchangeTask");
            }
        }

        private void SetLinkConfirmation()
        {
            // Stays null for non-destructive tasks, so those links post back without a prompt.
            string confirmString = null;

            if(ExchangeTask == ExchangeTask.DeleteMailbox)
            {
                // This is a client-side script expression naming a localized string, not display
                // text; it goes into confirm() unquoted.
                confirmString = "Daldalio.Adaxes.Strings.DeleteMailBoxConfirm";
            }
            else if (ExchangeTask == ExchangeTask.MailDisable)
            {
                confirmString = "Daldalio.Adaxes.Strings.MailDisableConfirm";
            }
            else if (ExchangeTask == ExchangeTask.RemoveExchangeAttributes)
            {
                confirmString = 
                    "Daldalio.Adaxes.Strings.RemoveExchangeAttributesConfirm";
            }

            if (confirmString != null)
            {
                // Appended rather than assigned so any existing OnClientClick script still runs.
                // Returning false when the user cancels stops the postback.
                string confirmScript =
                    string.Format(CultureInfo.InvariantCulture,
                                  "if (!confirm({0})){{ return false;}};",
                                  confirmString);
                string existingScript = LinkButton.OnClientClick;
                if (string.IsNullOrEmpty(existingScript) ||
                    !existingScript.Contains(confirmScript))
                {
                    LinkButton.OnClientClick += confirmScript;
                }
            }
        }

        #endregion

        #region Events handling

        /// <summary>
        /// Handles the <see cref="LinkButton.Click"/> event.
        /// </summary>
        /// <param name="sender">Event's sender.</param>
        /// <param name="eventArgs">Event data.</param>
        private void LinkButton_Click(object sender, EventArgs eventArgs)
        {
            OnClick(EventArgs.Empty);
        }

        #endregion
	}
}
