/*
 * Abstract collapsible section rendered as a div. CreateChildControls builds a hidden trigger
 * panel with a state image and a link, a content panel holding a title panel and a body panel that
 * subclasses fill in PopulateBodyPanel, and a CollapsiblePanelExtender wired to these controls by
 * ID. Every property reads or writes a child control, and each accessor first calls
 * EnsureChildControls so the controls exist whenever the property is used. Collapsing stays off
 * until Collapsible is set to true.
 */
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	[AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[ParseChildren(true)]
	public abstract class DirectoryObjectSection : CompositeControl
	{
		/// <summary>
		/// Holds the state image and trigger link; shown only when Collapsible is true.
		/// </summary>
		private Panel collapsiblePanelTriggerPanel;
		private Image collapsiblePanelStateImage;
		private HyperLink collapsiblePanelTriggerLink;
		private CollapsiblePanelExtender collapsiblePanelExtender;

		private Panel contentPanel;
		private Panel titlePanel;
		/// <summary>
		/// Title content template; setting it replaces whatever the title panel held.
		/// </summary>
		private ITemplate titleTemplate;

		private Panel bodyPanel;


		[DefaultValue(false)]
		public bool Collapsible
		{
			get
			{
				EnsureChildControls();
				return collapsiblePanelExtender.Enabled;
			}
			set
			{
				EnsureChildControls();
				// The extender and the trigger panel are switched together, so the trigger is
				// never visible for a section that cannot collapse.
				collapsiblePanelExtender.Enabled = value;
				collapsiblePanelTriggerPanel.Visible = value;
			}
		}

		public bool Collapsed
		{
			get
			{
				EnsureChildControls();
				return collapsiblePanelExtender.Collapsed;
			}
			set
			{
				EnsureChildControls();
				// Collapsed state and the texts and images below are kept on the extender; the
				// collapsed and expanded texts are shown in the trigger link, its TextLabelID.
				collapsiblePanelExtender.Collapsed = value;
			}
		}

		public string CollapsedLinkText
		{
			get
			{
				EnsureChildControls();
				return collapsiblePanelExtender.CollapsedText;
			}
			set
			{
				EnsureChildControls();
				collapsiblePanelExtender.CollapsedText = value;
			}
		}

		public string CollapsedImageUrl
		{
			get
			{
				EnsureChildControls();
				return collapsiblePanelExtender.CollapsedImageUrl;
			}
			set
			{
				EnsureChildControls();
				collapsiblePanelExtender.CollapsedImageUrl = value;
			}
		}

		public string ExpandedLinkText
		{
			get
			{
				EnsureChildControls();
				return collapsiblePanelExtender.ExpandedText;
			}
			set
			{
				EnsureChildControls();
				collapsiblePanelExtender.ExpandedText = value;
			}
		}

		public string ExpandedImageUrl
		{
			get
			{
				EnsureChildControls();
				return collapsiblePanelExtender.ExpandedImageUrl;
			}
			set
			{
				EnsureChildControls();
				collapsiblePanelExtender.ExpandedImageUrl = value;
			}
		}

		public string TriggerPanelCssClass
		{
			get
			{
				EnsureChildControls();
				return collapsiblePanelTriggerPanel.CssClass;
			}
			set
			{
				EnsureChildControls();
				collapsiblePanelTriggerPanel.CssClass = value;
			}
		}

		public string ContentPanelCssClass
		{
			get
			{
				EnsureChildControls();
				return contentPanel.CssClass;
			}
			set
			{
				EnsureChildControls();
				contentPanel.CssClass = value;
			}
		}

		public string TitlePanelCssClass
		{
			get
			{
				EnsureChildControls();
				return titlePanel.CssClass;
			}
			set
			{
				EnsureChildControls();
				titlePanel.CssClass = value;
			}
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ITemplate TitleTemplate
		{
			get
			{
				return titleTemplate;
			}
			set
			{
				titleTemplate = value;
				// A null template only clears the field; existing title panel content is kept.
				if (titleTemplate != null)
				{
					EnsureChildControls();
					// The old title content is removed before the template is instantiated, so
					// setting it twice does not duplicate the title.
					titlePanel.Controls.Clear();
					titleTemplate.InstantiateIn(titlePanel);
				}
			}
		}

		public string BodyPanelCssClass
		{
			get
			{
				EnsureChildControls();
				return bodyPanel.CssClass;
			}
			set
			{
				EnsureChildControls();
				bodyPanel.CssClass = value;
			}
		}

		protected Panel BodyPanel
		{
			get
			{
				EnsureChildControls();
				return bodyPanel;
			}
		}

		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		/// <summary>
		/// Called once from CreateContentPanel, after the body panel is attached to the content
		/// panel; implementations add their content to BodyPanel.
		/// </summary>
		protected abstract void PopulateBodyPanel();


		protected override void CreateChildControls()
		{
			// The trigger and content panels come first because the extender below needs the IDs
			// of the content panel, image and link.
			CreateTriggerPanel();
			CreateContentPanel();

			collapsiblePanelExtender = new CollapsiblePanelExtender();
			collapsiblePanelExtender.ID = "CollapsiblePanelEx";
			// The trigger link serves both as the click target and as the label whose text
			// switches between the collapsed and expanded texts.
			collapsiblePanelExtender.TargetControlID = contentPanel.ID;
			collapsiblePanelExtender.ImageElementID = collapsiblePanelStateImage.ID;
			collapsiblePanelExtender.TextLabelID = collapsiblePanelTriggerLink.ID;
			collapsiblePanelExtender.TriggerElementID = collapsiblePanelTriggerLink.ID;
			// Disabled by default; only the Collapsible setter turns it on.
			collapsiblePanelExtender.Enabled = false;
			Controls.Add(collapsiblePanelExtender);

			// Discards view state already held for the new child controls, so settings made while
			// they were being built are not overwritten by loaded state.
			ClearChildViewState();
		}

		private void CreateTriggerPanel()
		{
			collapsiblePanelTriggerPanel = new Panel();
			// Hidden until Collapsible is set to true.
			collapsiblePanelTriggerPanel.Visible = false;
			Controls.Add(collapsiblePanelTriggerPanel);

			collapsiblePanelStateImage = new Image();
			collapsiblePanelStateImage.ID = "StateImg";
			collapsiblePanelStateImage.Style[HtmlTextWriterStyle.MarginRight] = "3px";
			collapsiblePanelTriggerPanel.Controls.Add(collapsiblePanelStateImage);

			collapsiblePanelTriggerLink = new HyperLink();
			collapsiblePanelTriggerLink.ID = "TriggerLink";
			// This URL does nothing in the browser, so clicking the link only triggers the
			// extender's collapse and expand handling.
			collapsiblePanelTriggerLink.NavigateUrl = "javascript:{}";
			collapsiblePanelTriggerPanel.Controls.Add(collapsiblePanelTriggerLink);
		}

		private void CreateContentPanel()
		{
			contentPanel = new Panel();
			// The extender targets this panel by ID, so the title and body collapse together.
			contentPanel.ID = "Content";
			Controls.Add(contentPanel);

			titlePanel = new Panel();
			contentPanel.Controls.Add(titlePanel);

			bodyPanel = new Panel();
			contentPanel.Controls.Add(bodyPanel);

			// Runs after the title and body panels are attached, so subclasses add controls to a
			// body panel that already belongs to the tree.
			PopulateBodyPanel();
		}
	}
}
