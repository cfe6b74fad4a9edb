using System;
using System.Drawing.Design;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;
using Control = System.Web.UI.Control;
using Literal = Daldalio.Adaxes.Web.UI.Common.Controls.Literal;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// A base class for user password management (change/reset) controls.
	/// </summary>
	public abstract class PasswordManagementControl : ViewScriptControlBase, PasswordManagementControlPresenter._IPasswordManagementControl
	{
		#region constants and fields

		/// <summary>
		/// A name of the CSS class to be applied to horizontal rules in this control.
		/// </summary>
		protected const string HRCssClass = "pwdCtrl-hr";

		private const string defaultCssClass = "pwdCtrl";
		private const string customMessageCssClass = "pwdCtrl-cMessagePnl";
		private const string contentPanelCssClass = "pwdCtrl-cPnl";

		private Panel customMessagePanel;
		private Literal customMessageLiteral;

		private Panel contentPanel;

		#endregion

		#region _IPasswordManagementControl Members

		/// <summary>
		/// EnsureChildControls is needed because the presenter can ask for these controls before
		/// the page has created children.
		/// </summary>
		IPanel PasswordManagementControlPresenter._IPasswordManagementControl.CustomMessagePanel
		{
			get 
			{
				EnsureChildControls();

				return customMessagePanel; 
			}
		}

		ILiteral PasswordManagementControlPresenter._IPasswordManagementControl.CustomMessageLiteralControl
		{
			get 
			{
				EnsureChildControls();

				return customMessageLiteral;
			}
		}

		#endregion

		/// <summary>
		/// Overridden to create child controls.
		/// </summary>
		protected sealed override void CreateChildControls()
		{
			// The custom message panel is added before the content panel, so the message is
			// rendered above the editors.
			customMessagePanel = new Panel();
			Controls.Add(customMessagePanel);

			// The extra customHtmlContainer class sits on the panel that holds the custom message
			// literal.
			customMessagePanel.CssClass = customMessageCssClass + " customHtmlContainer";
			customMessageLiteral = new Literal();
			customMessagePanel.Controls.Add(customMessageLiteral);

			contentPanel = new Panel();
			Controls.Add(contentPanel);
			contentPanel.CssClass = contentPanelCssClass;

			// Sealed so every subclass has the same outer layout; subclasses add their controls
			// only through PopulateContentPanel.
			PopulateContentPanel();
		}

		/// <summary>
		/// Gets a value that corresponds to <see cref="T:System.Web.UI.HtmlTextWriterTag"/> enumeration.
		/// </summary>
		/// <returns>One of the <see cref="T:System.Web.UI.HtmlTextWriterTag"/> values.</returns>
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		/// <summary>
		/// Builds the CSS class for this control.
		/// </summary>
		/// <param name="cssClassBuilder">A <see cref="System.Text.StringBuilder"/> object that is used to build CSS class for this control.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="cssClassBuilder"/> is <see langword="null"/>.</exception>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		/// <summary>
		/// When overridden populates the <see cref="ContentPanel"/> with child controls.
		/// </summary>
		protected abstract void PopulateContentPanel();

		/// <summary>
		/// Gets the <see cref="Panel"/> that should be populated with inner controls.
		/// </summary>
		protected Panel ContentPanel
		{
			get
			{
				// Subclasses read this from inside PopulateContentPanel, while CreateChildControls
				// is already running; contentPanel is assigned before that call, so it is not null
				// there.
				EnsureChildControls();

				return contentPanel;
			}
		}
	}
}
