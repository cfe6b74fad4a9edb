/*
 * Renders a div that holds a cue-text label, an inner text box and a panel of icon buttons, backed
 * by a client-side script component. Buttons come from the Buttons collection and become
 * hyperlinks with data attributes at render time. The client script receives the default command
 * name and the validation settings as client properties. A command reaches the server either as a
 * postback event whose argument is the command name or as a CommandEventArgs bubbled up from a
 * child. Both paths raise the Command event through OnCommand.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[ClientScriptComponentType("Daldalio.Adaxes.ExtendedTextBox")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/ExtendedTextBox.js")]
	public class ExtendedTextBox : ScriptControlBase, Web.Common.Controls.ITextBox, IPostBackEventHandler
	{
		#region Constants
		private const string defaultCssClass = "exTBox";
		private const string cueTextLabelCssClass = "exTBox-cueTextLbl";
		private const string textBoxCssClass = "exTBox-tBox";
		private const string buttonsPanelCssClass = "exTBox-btnsPnl";
		#endregion

		#region Fields
		private Label cueTextLabel;
		private TextBox textBox;
		private Panel buttonsPanel;
		#endregion

		#region Events
		// Raised when one of this control's buttons is clicked
		public event CommandEventHandler Command
		{
			add
			{
				// Handlers are kept in the control's Events list under commandEventKey, which
				// OnCommand reads back.
				Events.AddHandler(commandEventKey, value);
			}
			remove
			{
				Events.RemoveHandler(commandEventKey, value);
			}
		}
		#endregion

		#region Public properties
		public bool AutoCompleteEnabled
		{
			get
			{
				EnsureChildControls();
				return textBox.AutoCompleteEnabled;
			}
			set
			{
				EnsureChildControls();
				textBox.AutoCompleteEnabled = value;
			}
		}

		public string Text
		{
			get
			{
				EnsureChildControls();
				return textBox.Text;
			}
			set
			{
				EnsureChildControls();
				textBox.Text = value;
			}
		}
		#endregion

		#region Implementations of ControlBase

		/// <summary>
		/// The postback argument becomes the command name, with a null command argument; for
		/// example, a postback carrying "Search" raises Command with CommandName "Search".
		/// </summary>
		public void RaisePostBackEvent(string eventArgument)
		{
			CommandEventArgs args = new CommandEventArgs(eventArgument, null);
			OnCommand(args);
		}

		protected override bool OnBubbleEvent(object source, EventArgs args)
		{
			// Any bubbled command from a child is raised again as this control's Command, and
			// returning true stops it from bubbling further; other events go to the base.
			if (args is CommandEventArgs)
			{
				OnCommand((CommandEventArgs)args);

				return true;
			}

			return base.OnBubbleEvent(source, args);
		}

		/// <summary>
		/// The inner TextBox gets the fixed ID TBox; the buttons panel starts empty and is filled
		/// in Render.
		/// </summary>
		protected override void CreateChildControls()
		{
			cueTextLabel = new Label();
			Controls.Add(cueTextLabel);
			cueTextLabel.CssClass = cueTextLabelCssClass;

			textBox = new TextBox();
			textBox.ID = "TBox";
			Controls.Add(textBox);
			textBox.CssClass = textBoxCssClass + " inline-block";

			buttonsPanel = new Panel();
			Controls.Add(buttonsPanel);
			buttonsPanel.CssClass = buttonsPanelCssClass + " inline-block";
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// AddButtons runs first and calls EnsureChildControls, so textBox exists before the
			// next line touches it; the text box then follows the control's Enabled state.
			AddButtons();
			textBox.Enabled = Enabled;
			base.Render(writer);
		}

		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		protected override bool IsClientSideInjectionEnabled
		{
			get
			{
				return true;
			}
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
			HtmlUtils.AddCssClass(cssClassBuilder, "inline-block");
		}

		// Holds the list of buttons that will be added to this control
		private Collection<ExtendedTextBoxButtonInfo> buttons = new Collection<ExtendedTextBoxButtonInfo>();
		#endregion

		#region ViewState implementation
		// A key used in the EventHandlerList to store the event handler for the Command event.
		private static readonly object commandEventKey = new object();

		/// <summary>
		/// Used as the icon width of every button's sprite icon; 0 by default.
		/// </summary>
		[DefaultValue(0)]
		public int ButtonWidth
		{
			get
			{
				return ViewStateAccessor.GetValue<int>("ButtonWidth", 0);
			}
			set
			{
				ViewStateAccessor.SetValue<int>("ButtonWidth", value);
			}
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public Collection<ExtendedTextBoxButtonInfo> Buttons
		{
			get
			{
				return buttons;
			}
		}

		[DefaultValue("")]
		[Localizable(true)]
		public string CueText
		{
			get
			{
				EnsureChildControls();
				return cueTextLabel.Text;
			}
			set
			{
				EnsureChildControls();
				cueTextLabel.Text = value;
			}
		}

		[ClientPropertyName("defaultCommandName")]
		[DefaultValue(typeof(string), "")]
		[ClientProperty]
		public string DefaultCommandName
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("DefaultCommandName", String.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("DefaultCommandName", value);
			}
		}

		[ClientProperty]
		[ClientPropertyName("causesValidation")]
		[DefaultValue(false)]
		public bool CausesValidation
		{
			get
			{
				return ViewStateAccessor.GetValue<bool>("CausesValidation", false);
			}
			set
			{
				ViewStateAccessor.SetValue<bool>("CausesValidation", value);
			}
		}

		[ClientProperty]
		[ClientPropertyName("validationGroup")]
		[DefaultValue(typeof(string), "")]
		public string ValidationGroup
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("ValidationGroup", String.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("ValidationGroup", value);
			}
		}

		public bool ReadOnly
		{
			get
			{
				EnsureChildControls();
				return textBox.ReadOnly;
			}
			set
			{
				EnsureChildControls();
				textBox.ReadOnly = value;
			}
		}
		#endregion

		#region Infrastructure
		/// <summary>
		/// Does nothing when no handler is registered.
		/// </summary>
		protected virtual void OnCommand(CommandEventArgs args)
		{
			CommandEventHandler commandHandler =
				(CommandEventHandler)Events[commandEventKey];

			if (commandHandler != null)
				commandHandler(this, args);
		}


		// Adds buttons to this control
		private void AddButtons()
		{
			EnsureChildControls();
			foreach (ExtendedTextBoxButtonInfo buttonInfo in buttons)
			{
				HyperLink button = new HyperLink();
				buttonsPanel.Controls.Add(button);
				// The link does not navigate. The command name and icon indexes travel as data
				// attributes, written with the invariant culture so the digits do not vary with
				// locale.
				button.NavigateUrl = "javascript:{}";
				button.Attributes.Add("data-commandname", buttonInfo.CommandName);
				button.Attributes.Add("data-iconindex", buttonInfo.IconIndex.ToString(CultureInfo.InvariantCulture));
				// The disabled icon attribute is written only when a disabled index is set.
				if (buttonInfo.DisabledIconIndex != null)
				{
					button.Attributes.Add("data-disablediconindex", buttonInfo.DisabledIconIndex.Value.ToString(CultureInfo.InvariantCulture));
				}
				button.ToolTip = buttonInfo.Title;
				button.CssClass = "button inline-block";

				SpriteIcon btnLbl = new SpriteIcon();
				button.Controls.Add(btnLbl);
				btnLbl.IconWidth = ButtonWidth;
				// The disabled icon is used only when the control is disabled and a disabled index
				// is set. Example: IconIndex 3 and DisabledIconIndex 7 give 7 while disabled and 3
				// while enabled; with no disabled index, the icon is 3 either way.
				if (!Enabled && buttonInfo.DisabledIconIndex != null)
				{
					btnLbl.IconIndex = buttonInfo.DisabledIconIndex.Value;
				}
				else
				{
					btnLbl.IconIndex = buttonInfo.IconIndex;
				}
			}
		}
		#endregion
	}
}
