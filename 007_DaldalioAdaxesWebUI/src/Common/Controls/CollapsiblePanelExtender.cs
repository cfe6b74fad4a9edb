/*
 * Server side of a collapsible panel. The collapsed flag lives in client state, so the browser
 * script and postbacks share one value. Element IDs, texts and image URLs live in view state and
 * are passed to the client behavior as properties. Before rendering, the server markup is made to
 * match the flag: the image and its alternate text are swapped, a trigger hyperlink is relabelled,
 * and the target is hidden when collapsed.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Daldalio.Adaxes.Web.UI.Common.Controls;


namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[TargetControlType(typeof(Control))]
	[DefaultProperty("TriggerElementID")]
	[ClientScriptComponentType("Daldalio.Adaxes.CollapsiblePanelBehavior")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/CollapsiblePanelBehavior.js")]
	[RequiredScript(typeof(CommonScripts))]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class CollapsiblePanelExtender : ExtenderBase
	{
		#region Construction

		public CollapsiblePanelExtender()
		{
			// Collapsed is read from and written to ClientState, which this turns on for the
			// control.
			EnabledClientState = true;
		}

		#endregion Construction

		#region Properties

		[ClientPropertyName("collapsed")]
		[DefaultValue(false)]
		[ClientProperty]
		public bool Collapsed
		{
			get
			{
				// An empty or missing state means expanded. Otherwise the text is parsed as an
				// invariant-culture integer and any nonzero value counts as collapsed, so "1"
				// gives true and "0" gives false.
				string clientState = ClientState;
				if (string.IsNullOrEmpty(clientState))
				{
					return false;
				}
				return int.Parse(clientState, CultureInfo.InvariantCulture) != 0;
			}
			set
			{
				// Stored as "1" or "0", the forms the getter parses back.
				ClientState = value ? "1" : "0";
			}
		}

		/// <summary>
		/// Required ID of the element that toggles the panel; PreRender also sets its text when it
		/// is a HyperLink.
		/// </summary>
		[ClientPropertyName("triggerElement")]
		[IDReferenceProperty]
		[DefaultValue("")]
		[ClientProperty]
		[RequiredProperty]
		[ElementReference]
		public string TriggerElementID
		{
			get
			{
				return ViewStateAccessor.GetValue("TriggerElementID", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("TriggerElementID", value);
			}
		}

		[DefaultValue("")]
		[ElementReference]
		[ClientProperty]
		[ClientPropertyName("textLabel")]
		[IDReferenceProperty]
		public string TextLabelID
		{
			get
			{
				return ViewStateAccessor.GetValue("TextLabelID", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("TextLabelID", value);
			}
		}

		[DefaultValue("")]
		[Localizable(true)]
		[ClientProperty]
		[ClientPropertyName("expandedText")]
		public string ExpandedText
		{
			get
			{
				return ViewStateAccessor.GetValue("ExpandedText", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("ExpandedText", value);
			}
		}

		[ClientProperty]
		[Localizable(true)]
		[ClientPropertyName("collapsedText")]
		[DefaultValue("")]
		public string CollapsedText
		{
			get
			{
				return ViewStateAccessor.GetValue("CollapsedText", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("CollapsedText", value);
			}
		}

		/// <summary>
		/// Optional; when set, PreRender updates that image's URL and alternate text to match the
		/// current state.
		/// </summary>
		[DefaultValue("")]
		[ClientProperty]
		[ClientPropertyName("imageElement")]
		[ElementReference]
		[IDReferenceProperty]
		public string ImageElementID
		{
			get
			{
				return ViewStateAccessor.GetValue("ImageElementID", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("ImageElementID", value);
			}
		}

		/// <summary>
		/// The collapsed and expanded image URLs are both marked required; PreRender picks one of
		/// them by state.
		/// </summary>
		[UrlProperty]
		[ClientPropertyName("collapsedImageUrl")]
		[RequiredProperty]
		[ClientProperty]
		public string CollapsedImageUrl
		{
			get
			{
				return ViewStateAccessor.GetValue("CollapsedImageUrl", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("CollapsedImageUrl", value);
			}
		}

		[ClientProperty]
		[UrlProperty]
		[RequiredProperty]
		[ClientPropertyName("expandedImageUrl")]
		public string ExpandedImageUrl
		{
			get
			{
				return ViewStateAccessor.GetValue("ExpandedImageUrl", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("ExpandedImageUrl", value);
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		///  Raises the <see cref="E:System.Web.UI.Control.PreRender"/> 
		/// event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Choose the image URL and text for the current state; the same text serves as both
			// image alternate text and trigger link caption.
			string imageUrl;
			string imageToolTip;
			if (Collapsed)
			{
				imageUrl = CollapsedImageUrl;
				imageToolTip = CollapsedText;
			}
			else
			{
				imageUrl = ExpandedImageUrl;
				imageToolTip = ExpandedText;
			}

			if (!string.IsNullOrEmpty(ImageElementID))
			{
				// FindControl resolves the ID within this extender's naming container. An ID that
				// is not found is left untouched, as is a control that is neither a web Image nor
				// an HtmlImage.
				var imageControl = FindControl(ImageElementID);
				if (imageControl != null)
				{
					var webImage = imageControl as Image;
					var htmlImage = imageControl as HtmlImage;
					if (webImage != null)
					{
						webImage.ImageUrl      = imageUrl;
						webImage.AlternateText = imageToolTip;
					}
					else if (htmlImage != null)
					{
						htmlImage.Src = imageUrl;
						htmlImage.Alt = imageToolTip;
					}
				}
			}

			// The link text is replaced only when the current state has non-empty text, so an
			// empty ExpandedText or CollapsedText keeps the link's own text. Any exception from
			// the lookup is ignored.
			if (!string.IsNullOrEmpty(TriggerElementID) &&
				!string.IsNullOrEmpty(imageToolTip))
			{
				try
				{
					var control = FindControl(TriggerElementID);
					var hyperLink = control as HyperLink;
					if (hyperLink != null)
					{
						hyperLink.Text = imageToolTip;
					}
				}
				catch (Exception)
				{}
			}

			// display:none is added only when collapsed. An expanded target gets no style, and a
			// target that is neither a WebControl nor an HtmlControl is not hidden here.
			if (Collapsed)
			{
				var webTarget = TargetControl as WebControl;
				var htmlTarget = TargetControl as HtmlControl;
				if (webTarget != null)
				{
					webTarget.Style.Add(HtmlTextWriterStyle.Display, "none");
				}
				else if (htmlTarget != null)
				{
					htmlTarget.Style.Add(HtmlTextWriterStyle.Display, "none");
				}
			}
		}

		#endregion Methods
	}
}
