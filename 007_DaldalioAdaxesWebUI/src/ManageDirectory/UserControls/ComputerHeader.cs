/*
 * Renders the header of a computer object: its icon, name, description, and links to reset, enable
 * or disable the account. CreatePresenter supplies a ComputerHeaderPresenter, which calls the
 * Display methods to reveal action panels, and the button click handlers forward to that same
 * presenter. OnLoad attaches browser confirm prompts to the disable and reset buttons. OnPreRender
 * then tags one action panel with a "last" CSS class based on which panels are visible.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Resources;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public
	class ComputerHeader :

		DirectoryObjectHeader<IComputerHeader>,

		IComputerHeader
	{
		public
		String Description
		{
			get { return DescriptionLabel.Text; }
			set { DescriptionLabel.Text = value; }
		}

		public
		void SetObjectIconInfo(String iconFileName, String altText)
		{
			ObjectIcon.ImageUrl = GlobalConstants.
				BuildObjectTypeIconUrl(iconFileName);
			ObjectIcon.AlternateText = altText;
		}

		/// <summary>
		/// Each Display method shows one action panel together with the AdditionalLinks container
		/// that holds it. Nothing in this class hides them again, so a call stays in effect for the
		/// request.
		/// </summary>
		public
		void DisplayResetAccountButton()
		{
			ResetAccountPanel.Visible = true;
			AdditionalLinks.Visible = true;
		}

		public
		void DisplayEnableAccountButton()
		{
			EnableAccountPanel.Visible = true;
			AdditionalLinks.Visible = true;
		}

		public
		void DisplayDisableAccountButton()
		{
			DisableAccountPanel.Visible = true;
			AdditionalLinks.Visible = true;
		}

		/// <summary>
		/// Passes through to the rename panel of the action links. OnInit sets it to false, and the
		/// computer editor and viewer set it to false again at prerender.
		/// </summary>
		public
		Boolean RenameLinkVisible
		{
			get
			{
				return ObjectActionsLinks.RenamePanelVisible;
			}
			set
			{
				ObjectActionsLinks.RenamePanelVisible = value;
			}
		}

		protected override
		String Name
		{
			get { return NameLabel.Text; }
			set { NameLabel.Text = value; }
		}

		protected override
		ObjectActionsLinks ObjectActionsLinks
		{
			get { return ALinks; }
		}

		/// <summary>
		/// The click handlers cast Presenter to ComputerHeaderPresenter, relying on it being the
		/// object created here.
		/// </summary>
		protected override
		DirectoryObjectHeaderPresenter<IComputerHeader>
			CreatePresenter()
		{
			return new ComputerHeaderPresenter(this);
		}

		/// <summary>
		/// Rename starts hidden. The click handlers are wired in OnInit so that postback events,
		/// raised later in the lifecycle, reach them.
		/// </summary>
		protected override
		void OnInit(EventArgs e)
		{
			base.OnInit(e);

			ObjectActionsLinks.RenamePanelVisible = false;

			DisableAccountButton.Click += DisableAccountButton_Click;
			EnableAccountButton.Click += EnableAccountButton_Click;
			ResetAccountButton.Click += ResetAccountButton_Click;
		}

		protected override
		void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Builds the disable prompt from the current Name and the domain of the target
			// object's path. The cast requires TargetObjectInfo to be a DirectoryObjectInfo.
			String disableAccountConfirmTemplate = String.Format(
				CultureInfo.CurrentCulture,
				ManageDirectoryStrings.DisableComputerAccountConfirmTemplate,
				Name,
				AdsiHelper.GetObjectDomain(
					((DirectoryObjectInfo)TargetObjectInfo).Path));

			// The prompt is escaped before it goes inside the double-quoted script string, because
			// the name and domain may hold quotes. Returning confirm's result cancels the postback
			// when the user declines, so DisableAccountButton_Click runs only after confirmation.
			DisableAccountButton.OnClientClick =
				"return confirm(\"" + JavaScriptUtils.EscapeString(
					disableAccountConfirmTemplate, false) + "\");";

			ResetAccountButton.OnClientClick =
				"return confirm(\"" +
					ManageDirectoryStrings.ResetComputerAccountConfirm +
						"\");";
		}

		/// <summary>
		/// Appends " last" to one panel's CssClass, checking reset, then enable, then disable. For
		/// example, with enable and reset both visible, reset gets the class. With only disable
		/// visible, disable gets it, and disable also gets it when no panel is visible.
		/// </summary>
		protected override
		void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (ResetAccountPanel.Visible)
			{
				ResetAccountPanel.CssClass += " last";
			}
			else if (EnableAccountPanel.Visible)
			{
				EnableAccountPanel.CssClass += " last";
			}
			else
			{
				DisableAccountPanel.CssClass += " last";
			}
		}

		/// <summary>
		/// The click handlers run on postback after OnLoad and pass the action to the presenter.
		/// </summary>
		private
		void ResetAccountButton_Click(Object sender, EventArgs e)
		{
			((ComputerHeaderPresenter)Presenter).ResetAccount();
		}

		private
		void EnableAccountButton_Click(Object sender, EventArgs e)
		{
			((ComputerHeaderPresenter)Presenter).EnableAccount();
		}

		private
		void DisableAccountButton_Click(Object sender, EventArgs e)
		{
			((ComputerHeaderPresenter)Presenter).DisableAccount();
		}

		/// <summary>
		/// ASP.NET fills these fields from the markup controls with the same IDs.
		/// </summary>
		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected ImageWithoutID ObjectIcon;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected LabelWithoutID NameLabel;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected ObjectActionsLinks ALinks;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected LabelWithoutID DescriptionLabel;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected PanelWithoutID AdditionalLinks;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected PanelWithoutID DisableAccountPanel;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected System.Web.UI.WebControls.LinkButton
			DisableAccountButton;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected PanelWithoutID EnableAccountPanel;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected System.Web.UI.WebControls.LinkButton EnableAccountButton;
		
		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected PanelWithoutID ResetAccountPanel;

		[SuppressMessage("Microsoft.Performance",
			"CA1823:AvoidUnusedPrivateFields",
			Justification = "It is used by auto-generated code.")]
		protected System.Web.UI.WebControls.LinkButton ResetAccountButton;
	}
}
