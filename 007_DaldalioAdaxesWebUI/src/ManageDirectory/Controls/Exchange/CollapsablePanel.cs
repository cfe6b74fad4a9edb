/*
 * A div-based panel whose content area collapses and expands when its title label is clicked,
 * driven by a collapsible-panel extender and a client script component. Child controls are built
 * lazily: every public property calls EnsureChildControls before touching the title icon, label,
 * state image or extender. The extender finds its target, trigger and image elements by the IDs
 * set during creation. Its Collapsed and Enabled flags also decide which state CSS class the outer
 * div gets.
 */
using System;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Panel able to collapse and expand.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.CollapsablePanel")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/CollapsablePanel.js")]
	public class CollapsablePanel : ScriptControlBase, INamingContainer
	{
		// fields
		private const int IconWidthSmall = 16;

		// css
		private const string DefaultCssClass = "collapsiblePnl";
		/// <summary>
		/// The three state classes are mutually exclusive; BuildCssClass adds exactly one of them.
		/// </summary>
		private const string CollapsedStateCssClass = "collapsiblePnl-collapsed";
		private const string ExpandedStateCssClass = "collapsiblePnl-expanded";
		private const string CollapsingDisabledStateCssClass = "collapsiblePnl-collapsingOff";
		private const string TitlePanelCssClass = "collapsiblePnl-titlePnl";
		private const string ContentPanelCssClass = "collapsiblePnl-cPnl";

		// members
		private Panel titlePanel;
		/// <summary>
		/// Sized by IconWidthSmall; the icon shown is chosen through TitleIconIndex.
		/// </summary>
		private SpriteIcon titleIcon;
		private Label titleLabel;
		private Image stateImage;
		private Panel contentPanel;

		/// <summary>
		/// Links the content panel, title label and state image by ID on the client.
		/// </summary>
		private CollapsiblePanelExtender collapsiblePanelExtender;

		/// <inheritdoc />
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		/// <inheritdoc />
		protected override void CreateChildControls()
		{
			// Because the control is a naming container, the short child IDs set here only need to
			// be unique within this panel, so several instances can share a page.
			titlePanel = new Panel();
			Controls.Add(titlePanel);
			titlePanel.CssClass = TitlePanelCssClass;
			
			titleIcon = new SpriteIcon();
			titlePanel.Controls.Add(titleIcon);
			titleIcon.CssClass = "exProperty-icon";
			titleIcon.IconWidth = IconWidthSmall;

			titleLabel = new Label();
			titleLabel.ID = "TLbl";
			titlePanel.Controls.Add(titleLabel);
			
			stateImage = new Image();
			stateImage.ID = "StImg";
			titlePanel.Controls.Add(stateImage);

			contentPanel = new Panel();
			contentPanel.ID = "CPnl";
			Controls.Add(contentPanel);
			contentPanel.CssClass = ContentPanelCssClass;
			
			collapsiblePanelExtender = new CollapsiblePanelExtender();
			collapsiblePanelExtender.ID = "CExt";
			Controls.Add(collapsiblePanelExtender);

			// These references need the IDs above to be assigned first; a child without an ID
			// could not be named here.
			collapsiblePanelExtender.TargetControlID = contentPanel.ID;
			collapsiblePanelExtender.TriggerElementID = titleLabel.ID;
			// Every panel starts collapsed until IsCollapsable or the client side changes it.
			collapsiblePanelExtender.Collapsed = true;
			collapsiblePanelExtender.CollapsedImageUrl =
				CommonImages.BuildImageUrl("specifyinfo.close.png");
			collapsiblePanelExtender.ExpandedImageUrl =
				CommonImages.BuildImageUrl("specifyinfo.open.png");
			collapsiblePanelExtender.ImageElementID = stateImage.ID;
		}

		/// <inheritdoc />
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);

			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);

			// The IsCollapsable getter calls EnsureChildControls, so the extender exists before
			// the else branch reads it; for example, after IsCollapsable is set to false the
			// extender is disabled and not collapsed, and the div gets DefaultCssClass plus the
			// collapsing-off class.
			if (!IsCollapsable)
			{
				HtmlUtils.AddCssClass(cssClassBuilder, CollapsingDisabledStateCssClass);
			}
			else if (collapsiblePanelExtender.Collapsed)
			{
				HtmlUtils.AddCssClass(cssClassBuilder, CollapsedStateCssClass);
			}
			else
			{
				HtmlUtils.AddCssClass(cssClassBuilder, ExpandedStateCssClass);
			}
		}

		/// <summary>
		/// Determines if title icon visible.
		/// </summary>
		public bool TitleIconVisible
		{
			get { EnsureChildControls(); return titleIcon.Visible; }
			set { EnsureChildControls(); titleIcon.Visible = value; }
		}

		/// <summary>
		/// Title icon index.
		/// </summary>
		public int TitleIconIndex
		{
			get { EnsureChildControls(); return titleIcon.IconIndex; }
			set { EnsureChildControls(); titleIcon.IconIndex = value;  }
		}

		/// <summary>
		/// Panel title.
		/// </summary>
		public string Title
		{
			get { EnsureChildControls(); return titleLabel.Text; }
			set { EnsureChildControls(); titleLabel.Text = value; }
		}

		/// <summary>
		/// Determines if panel can collapse.
		/// </summary>
		public bool IsCollapsable
		{
			get { EnsureChildControls(); return collapsiblePanelExtender.Enabled; }
			set
			{
				EnsureChildControls();
				// Turning collapsing on also collapses the panel and shows the state image;
				// turning it off expands the panel and hides the image, so a panel that cannot
				// collapse never stays hidden.
				stateImage.Visible = value;
				collapsiblePanelExtender.Collapsed = value;
				collapsiblePanelExtender.Enabled = value;
			}
		}
	
		/// <summary>
		/// Collapsable panel content.
		/// </summary>
		public Panel ContentPanel
		{
			// Callers add their content here; it is the element the extender collapses.
			get { EnsureChildControls(); return contentPanel; }
		}
	}
}
