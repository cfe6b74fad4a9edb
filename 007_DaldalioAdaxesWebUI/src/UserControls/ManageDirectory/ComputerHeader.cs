using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Utils;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Core;
using Resources;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// A header for computers.
	/// </summary>
    [
    AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand,
        Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand,
        Level = AspNetHostingPermissionLevel.Minimal)
    ]
	public class ComputerHeader : DirectoryObjectHeader<IComputerHeader>, IComputerHeader
	{
		#region Private Fields

        protected global::System.Web.UI.WebControls.Image ObjectIcon;

        protected global::System.Web.UI.WebControls.Label NameLabel;

        protected global::Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory.ObjectActionsLinks ALinks;
        
        protected global::System.Web.UI.WebControls.Label DescriptionLabel;
        
        protected global::Daldalio.Adaxes.Web.UI.Controls.PanelWithoutID AdditionalLinks;

        protected global::Daldalio.Adaxes.Web.UI.Controls.PanelWithoutID DisableAccountPanel;

        protected global::System.Web.UI.WebControls.LinkButton DisableAccountButton;

        protected global::Daldalio.Adaxes.Web.UI.Controls.PanelWithoutID EnableAccountPanel;

        protected global::System.Web.UI.WebControls.LinkButton EnableAccountButton;

        protected global::Daldalio.Adaxes.Web.UI.Controls.PanelWithoutID ResetAccountPanel;

        protected global::System.Web.UI.WebControls.LinkButton ResetAccountButton;

        #endregion
		#region IComputerHeader Properties

		/// <summary>
		/// Gets or sets the description of this object to be displayed.
		/// </summary>
		public string Description
		{
			get { return DescriptionLabel.Text; }
			set { DescriptionLabel.Text = value; }
		}

		/// <summary>
		/// Gets the unknown object icon.
		/// </summary>
		public string UnknownObjectIcon
		{
			get { return "unknown.big.png"; }
		}

		#endregion

		#region IComputerHeader Methods

		/// <summary>
		/// Sets the URL and alternate text of the object icon.
		/// </summary>
		/// <param name="iconFileName">Name of the icon file.</param>
		/// <param name="altText">The alternate text.</param>
		public void SetObjectIconInfo(string iconFileName, string altText)
		{
			// The icon file name is combined with the ImageUrl already set in markup. A second
			// call would therefore combine with the previous result.
			ObjectIcon.ImageUrl = System.Web.VirtualPathUtility.Combine(ObjectIcon.ImageUrl, iconFileName);
			ObjectIcon.AlternateText = altText;
		}

		/// <summary>
		/// Makes the Reset Account button visible.
		/// </summary>
		public void DisplayResetAccountButton()
		{
			// The three Display methods only show panels. They never hide one, so hidden is the
			// starting state expected from markup.
			ResetAccountPanel.Visible = true;
			AdditionalLinks.Visible = true;
		}

		/// <summary>
		/// Makes the Enable Account button visible.
		/// </summary>
		public void DisplayEnableAccountButton()
		{
			EnableAccountPanel.Visible = true;
			AdditionalLinks.Visible = true;
		}

		/// <summary>
		/// Makes the Disable Account button visible.
		/// </summary>
		public void DisplayDisableAccountButton()
		{
			DisableAccountPanel.Visible = true;
			AdditionalLinks.Visible = true;
		}

        /// <summary>
        /// Gets or sets whether to show a link to rename the current object.
        /// </summary>
        public bool RenameLinkVisible
        {
            get { return ObjectActionsLinks.RenamingEnabled; }
            set { ObjectActionsLinks.RenamingEnabled = value; }
        }

		#endregion

		#region DirectoryObjectHeaderBase implementation

		/// <summary>
		/// Gets or sets the name of the current object.
		/// </summary>
		protected override string Name
		{
			get { return NameLabel.Text; }
			set { NameLabel.Text = value; }
		}

		/// <summary>
		/// Gets the object links control.
		/// </summary>
        protected override ObjectActionsLinks ObjectActionsLinks
		{
            get { return ALinks; }
		}

		/// <summary>
		/// Creates an instance of the presenter.
		/// </summary>
		/// <returns>The created presenter.</returns>
		protected override DirectoryObjectHeaderPresenter<IComputerHeader> CreatePresenter()
		{
			return new ComputerHeaderPresenter(this);
		}

		#endregion

		#region Non-Public Methods

		/// <summary>
		/// Raises the <see cref="System.Web.UI.Control.Init"/> event.
		/// </summary>
		/// <param name="e">E.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Click handlers are attached in OnInit, early enough for the postback events raised
			// after Load.
			DisableAccountButton.Click += DisableAccountButton_Click;
			EnableAccountButton.Click += EnableAccountButton_Click;
			ResetAccountButton.Click += ResetAccountButton_Click;
		}

		/// <summary>
		/// Raises the <see cref="System.Web.UI.Control.Load"/> event.
		/// </summary>
		/// <param name="e">E.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The confirm text uses the object name and domain, so Name and TargetObjectContext
			// must already be filled when this runs.
			string format = ManageDirectoryStrings.DisableComputerAccountConfirmTemplate;
			string confirmMessage
				= string.Format(CultureInfo.CurrentCulture, format, Name, 
						AdsiHelper.GetObjectDomain(TargetObjectContext.Snapshot.AdsPath));
			// The message is escaped for a double-quoted JavaScript string, so a quote in the name
			// cannot break the script.
			DisableAccountButton.OnClientClick
				= "return confirm(\""
				+ JavaScriptUtils.EscapeString(confirmMessage, false) + "\");";

			// This resource text is inserted without escaping, so it must not contain a double
			// quote or a backslash.
			ResetAccountButton.OnClientClick
				= "return confirm(\""
				+ ManageDirectoryStrings.ResetComputerAccountConfirm + "\");";
		}

		/// <summary>
		/// Raises the <see cref="System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">E.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The last visible panel, checked in the order reset, enable, disable, gets the "last"
			// CSS class. If none of them is visible, the disable panel gets it anyway.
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

		private void ResetAccountButton_Click(object sender, EventArgs e)
		{
			((ComputerHeaderPresenter)Presenter).ResetAccount();
		}

		private void EnableAccountButton_Click(object sender, EventArgs e)
		{
			((ComputerHeaderPresenter)Presenter).EnableAccount();
		}

		private void DisableAccountButton_Click(object sender, EventArgs e)
		{
			((ComputerHeaderPresenter)Presenter).DisableAccount();
		}

		#endregion
	}
}
