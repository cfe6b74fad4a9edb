/*
 * Builds a welcome strip from a label, a separator, the inherited help-and-support children, a
 * second separator and a sign-out link button, added to Controls in that order. CreatePresenter
 * hands this control to a presenter as its view. The presenter reaches those four children through
 * explicit interface properties, and each of them calls EnsureChildControls first, so the
 * presenter gets real instances even if it asks before the children would normally be built. The
 * IControl events are passed straight through to the ASP.NET Init, Load and PreRender events.
 */
using System;
using System.Text;

using Resources;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// A welcome menu control for Skeleton with a Sign Off link.
	/// </summary>
	public class SkeletonWelcomeMenu : HelpAndSupportMenu, SkeletonWelcomeMenuPresenter._ISkeletonWelcomeMenu
	{
		#region Constants

		private const string defaultCssClass = "wellcomeMenu";

		#endregion

		#region Fields

		private Label welcomeLabel;
		private Literal welcomeSeparator;
		private Literal signOutSeparator;
		private LinkButton signOutLinkButton;

		#endregion

		#region IMPLEMETATION of SkeletonWelcomeMenuPresenter._ISkeletonWelcomeMenu

		ILabel SkeletonWelcomeMenuPresenter._ISkeletonWelcomeMenu.WelcomeLabel
		{
			get { return this.WelcomeLabel; }
		}

		ILiteral SkeletonWelcomeMenuPresenter._ISkeletonWelcomeMenu.WelcomeSeparator
		{
			get { return this.WelcomeSeparator; }
		}

		ILiteral SkeletonWelcomeMenuPresenter._ISkeletonWelcomeMenu.SignOutSeparator
		{
			get { return this.SignOutSeparator; }
		}

		ILinkButton SkeletonWelcomeMenuPresenter._ISkeletonWelcomeMenu.SignOutLinkButton
		{
			get { return this.SignOutLinkButton; }
		}

		#endregion

		#region Rendering

		/// <summary>
		/// Creates child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Create Welcome Label.
			this.welcomeLabel = new Label();
			this.Controls.Add(this.welcomeLabel);

			// Create welcome menu's separator.
			this.welcomeSeparator = new Literal { Text = SeparatorText };
			this.Controls.Add(this.welcomeSeparator);

			// The base menu's children are added here, between the welcome separator and the
			// sign-out separator; moving this call moves them within the Controls collection.
			base.CreateChildControls();

			// Create sign out total separator.
			this.signOutSeparator = new Literal { Text = SeparatorText };
			this.Controls.Add(this.signOutSeparator);

			// Create sign out Link Button.
			this.signOutLinkButton = new LinkButton();
			this.Controls.Add(this.signOutLinkButton);
			// Clicking Sign Out posts back without running the page's validators, so invalid input
			// elsewhere on the page cannot block it.
			this.signOutLinkButton.CausesValidation = false;
			// Sign Out linkButton text.
			this.signOutLinkButton.Text = CommonStrings.SignOut;
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null) throw new ArgumentNullException("cssClassBuilder");

			// The base classes go in first and this menu's own class is appended after them.
			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		#endregion

		#region IPresentableControl implementation

		protected override IPresenter CreatePresenter()
		{
			return new SkeletonWelcomeMenuPresenter(this);
		}

		#endregion

		#region IMPLEMENTATION of _ISkeletonWelcomeMenu

		#region Properties

		private Label WelcomeLabel
		{
			get
			{
				// Building the children on demand means this getter never returns null, whoever
				// reads it first.
				this.EnsureChildControls();
				return this.welcomeLabel;
			}
		}

		private Literal WelcomeSeparator
		{
			get
			{
				this.EnsureChildControls();
				return this.welcomeSeparator;
			}
		}

		private Literal SignOutSeparator
		{
			get
			{
				this.EnsureChildControls();
				return this.signOutSeparator;
			}
		}

		private LinkButton SignOutLinkButton
		{
			get
			{
				this.EnsureChildControls();
				return this.signOutLinkButton;
			}
		}

		#endregion

		#endregion

		#region IControl implementation

		event EventHandler IControl.Init
		{
			add { this.Init += value; }
			remove { this.Init -= value; }
		}

		event EventHandler IControl.Load
		{
			add { this.Load += value; }
			remove { this.Load -= value; }
		}

		event EventHandler IControl.PreRender
		{
			add { this.PreRender += value; }
			remove { this.PreRender -= value; }
		}

		#endregion
	}
}
