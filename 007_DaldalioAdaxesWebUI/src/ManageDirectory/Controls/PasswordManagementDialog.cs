namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	using System.Web.UI;
	using System.Web.UI.WebControls;

	using Daldalio.Adaxes.Web.UI.Common.Controls;

	using Panel = System.Web.UI.WebControls.Panel;

    /// <summary>
    /// <see cref="Dialog"/> for password management.
    /// </summary>
    public class PasswordManagementDialog
        : Dialog
    {
        private const string customMessagePanelCssClass = "passwordManagement-customMessagePanel";

        private const string innerPanelCssClass = "dlg-innerPanel";

		private const string contentAdvancedCssClass = "dlg-withInnerPanel";

        private Panel innerPanel;

        /// <summary>
        /// Populates the content panel.
        /// </summary>
        /// <remarks>Intended for internal use.</remarks>
        protected override void PopulateContentPanel()
        {
			Panel customMsgPnl = new Panel();
			// The message is fetched before the panel is added; the base returns empty, which
			// hides the panel below.
			string customMessage = GetDialogCustomMessage();
			customMsgPnl.CssClass = customMessagePanelCssClass;
			// The panel is still added when hidden, so the content panel always holds the same
			// controls in the same order.
			customMsgPnl.Visible =
				string.IsNullOrEmpty(customMessage) == false;
			// The message is written as a LiteralControl, so its text goes into the markup as
			// given.
			customMsgPnl.Controls.Add(new LiteralControl(customMessage));
            this.ContentPanel.Controls.Add(customMsgPnl);

            this.innerPanel = new Panel();
            this.innerPanel.CssClass = innerPanelCssClass;
            // The InnerPanel getter only returns the field, which was assigned just above.
            this.ContentPanel.Controls.Add(this.InnerPanel);
			// The extra class is appended to any class the content panel already has.
			this.ContentPanel.CssClass =
				this.ContentPanel.CssClass + " " +
				contentAdvancedCssClass;

            // Called last, so derived classes fill a panel that already sits in the content panel.
            this.PopulateInnerPanel();
        }

        /// <summary>
        /// Populates the inner panel.
        /// </summary>
        /// <remarks>Intended for internal use.</remarks>
        protected virtual void PopulateInnerPanel()
        {
        }

		/// <summary>
		/// Gets the dialog custom message.
		/// </summary>
		/// <returns>Dialog custom message.</returns>
		protected virtual string GetDialogCustomMessage()
		{
			return string.Empty;
		}

        /// <summary>
        /// Gets the inner panel.
        /// </summary>
        /// <value>The inner panel.</value>
        public Panel InnerPanel
        {
            // Null until PopulateContentPanel has run; this getter does not build the child
            // controls.
            get { return this.innerPanel; }
        }
    }
}
