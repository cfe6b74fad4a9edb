namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	using System;
	using System.Collections.Specialized;
	using System.Text;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Diagnostics.CodeAnalysis;

	using Daldalio.Adaxes.Web.Common.Controls;
	using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
	using Daldalio.Adaxes.Web.Utils;
	using Daldalio.Adaxes.Web.UI.Common;

	/// <summary>
	/// Contains any content that could be shown and hidden at user demand.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.RollupButton")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/RollupButton.js")]
	[RequiredScript(typeof(CommonScripts))]
	[ParseChildren(true)]
	[PersistChildren(false)]
	public class RollupButton : ScriptControlBase, INamingContainer, IRollupButton
	{
		#region CSS classes

		protected const string ContentPanelHeaderCssClass = "rpBtn-cPanel-header";
		protected const string ContentPanelContentCssClass = "rpBtn-cPanel-content";
		protected const string ContentPanelGripLeftCssClass = "rpBtn-cPanel-gripLeft";
		protected const string ContentPanelGripRightCssClass = "rpBtn-cPanel-gripRight";
		protected const string ContentPanelFooterCssClass = "rpBtn-cPanel-footer";

		private const string cssClass = "rpBtn";
		private const string triggerPanelCssClass = "rpBtn-tPanel";
		private const string triggerPanelInnerBoxCssClass = "rpBtn-tPanelInner";
		private const string captionPanelCssClass = "rpBtn-tPanel-captionPanel";
		private const string captionLabelCssClass = "rpBtn-tPanel-captionLbl";
		private const string handlePanelCssClass = "rpBtn-tPanel-handlePnl";
		private const string contentPanelCssClass = "rpBtn-cPanel";

		#endregion CSS classes

		#region Control structure panels

		private Panel triggerPanel;
		private ITemplate captionTemplate;
		private Panel captionPanel;
		private Label captionLabel;
		private Panel contentPanel;
		private ITemplate content;

		#endregion Control structure panels

		#region IRollupButton Members

		IPanel IRollupButton.ContentPanel
		{
			get { return ContentPanel; }
		}
		#endregion

		#region Control methods access

		/// <summary>
		/// OnInit function.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Children are built this early so that the Caption, ContentPanel and similar
			// accessors, and the templates' controls, exist before view state and postback data
			// are loaded.
			EnsureChildControls();
		}

		/// <summary>
		/// Creates the child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Trigger information (as it is videable by user) shall be showed first
			triggerPanel = new Panel();
			Controls.Add(triggerPanel);
			triggerPanel.CssClass = triggerPanelCssClass;

			Panel innerPanel = new Panel();
			triggerPanel.Controls.Add(innerPanel);
			innerPanel.CssClass = triggerPanelInnerBoxCssClass;
			// tabIndex 0 puts the trigger in the keyboard tab order so it can take focus.
			innerPanel.Attributes.Add("tabIndex", "0");

			captionPanel = new Panel();
			innerPanel.Controls.Add(captionPanel);
			captionPanel.CssClass = captionPanelCssClass + " inline-block";

			Panel handlePanel = new Panel();
			innerPanel.Controls.Add(handlePanel);
			// Prevents from streching and removing space between previous inline-block
			handlePanel.CssClass = handlePanelCssClass + " inline-block";
			// The non-breaking space keeps the empty handle from collapsing to zero size.
			handlePanel.Controls.Add(new LiteralControl("&nbsp;"));
		
			// Populate the caption panel
			PopulateCaptionPanel();

			// Followed by content panel
			contentPanel = new Panel();
			// A fixed ID keeps the naming of controls inside the content panel stable across
			// requests.
			contentPanel.ID = "CP";
			contentPanel.CssClass = contentPanelCssClass;
			Controls.Add(contentPanel);
			// Populate the content panel
			PopulateContentPanel();

		}

		/// <summary>
		/// Gets the HTML tag that will be used to render this control
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
			Justification = "Not the case. A default property has been overridden")]
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		/// <summary>
		/// Builds the CSS class for this control.
		/// </summary>
		/// <param name="cssClassBuilder">StringBuilder to append the classes to.</param>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new System.ArgumentNullException("cssClassBuilder");
			}
			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
			HtmlUtils.AddCssClass(cssClassBuilder, "inline-block");
		}

		/// <summary>
		/// Builds the script descriptor.
		/// </summary>
		/// <param name="descriptor">Client-side script descriptor.</param>
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new System.ArgumentNullException("descriptor");
			}
			
			base.BuildScriptDescriptor(descriptor);
			
			// The enabled flag is sent to the client only when false, so the client default is
			// assumed to be enabled.
			if (!this.Enabled)
			{
				descriptor.AddProperty("enabled", false);
			}
		}

		/// <summary>
		/// Gets JavaScript injection enabled flag, which is true.
		/// </summary>
		protected override bool IsClientSideInjectionEnabled
		{
			get { return true; }
		}

		#endregion Control methods access

		#region Properties

		/// <summary>
		/// Gets or sets template of this roll-up button, which is considered to be on
		/// the inner panel div.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ITemplate Trigger
		{
			get { return captionTemplate; }
			set { captionTemplate = value; }
		}

		/// <summary>
		/// Gets or sets Content template of the roll-up button, which is instantiated
		/// in the content panel (the CP child control).
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ITemplate Content
		{
			get { return content; }
			set { content = value; }
		}

		/// <summary>
		/// Determines the horizontal position of the button
		/// and also - the primary horizotal direction of submenu rollout
		/// </summary>
		[ClientProperty]
		[DefaultValue(HorizontalPosition.Right)]
		[ClientPropertyName("horizontalPosition")]
		public virtual HorizontalPosition HorizontalPosition
		{
			get { return ViewStateAccessor.GetValue("HorizontalPosition", HorizontalPosition.Right); }
			set
			{
				// Only Left and Right are accepted, and any other enum value throws.
				if ((value == HorizontalPosition.Left) || (value == HorizontalPosition.Right))
				{
					ViewStateAccessor.SetValue("HorizontalPosition", value);
				}
				else
				{
					throw new ArgumentOutOfRangeException("value");
				}
			}
		}

		/// <summary>
		/// Switches off the item in HOVER state, which changes its style for the selected item.
		/// </summary>
		[ClientProperty]
		[ClientPropertyName("disabledHoverBehavior")]
		[DefaultValue(false)]
		public bool DisabledHoverBehavior
		{
			get { return ViewStateAccessor.GetValue("DisabledHoverBehavior", false); }
			set { ViewStateAccessor.SetValue("DisabledHoverBehavior", value); }
		}

		/// <summary>
		/// Additional CSS class when the trigger is open.
		/// </summary>
		[ClientProperty]
		[ClientPropertyName("extraTriggerOpenCssClass")]
		[DefaultValue("")]
		public string ExtraTriggerOpenCssClass
		{
			get { return ViewStateAccessor.GetValue("ExtraTriggerOpenCssClass", string.Empty); }
			set { ViewStateAccessor.SetValue("ExtraTriggerOpenCssClass", value); }
		}

		/// <summary>
		/// Additional CSS class when the trigger is in hover state.
		/// </summary>
		[ClientProperty]
		[ClientPropertyName("extraTriggerHoverCssClass")]
		[DefaultValue("")]
		public string ExtraTriggerHoverCssClass
		{
			get { return ViewStateAccessor.GetValue("ExtraTriggerHoverCssClass", string.Empty); }
			set { ViewStateAccessor.SetValue("ExtraTriggerHoverCssClass", value); }
		}

		/// <summary>
		/// Gets or sets text of the rollup button caption and triggering area.
		/// </summary>
		[Localizable(true)]
		public string Caption
		{
			get
			{
				EnsureChildControls();

				return (captionLabel == null) ? string.Empty : captionLabel.Text;
			}
			set
			{
				// captionLabel is null only when a Trigger template was instantiated instead.
				// Setting Caption discards that template so that a label is created.
				if (captionLabel == null)
				{
					Trigger = null;
					EnsureChildControls();
					// The children were already built with the template, so EnsureChildControls
					// did nothing. The caption panel is emptied and rebuilt without the template.
					if (captionLabel == null)
					{
						CaptionPanel.Controls.Clear();
						PopulateCaptionPanel();
					}
				}
				captionLabel.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the CssClass applied to the caption label of the Rollup button.
		/// </summary>
		public string CaptionLabelCssClass
		{
			get
			{
				EnsureChildControls();

				return (captionLabel == null) ? string.Empty : captionLabel.CssClass;
			}
			set
			{
				EnsureChildControls();
				if (captionLabel != null)
				{
					captionLabel.CssClass = value;
				}
			}
		}

		/// <summary>
		/// Gets the panel, which holds the contents.
		/// </summary>
		public Panel ContentPanel
		{
			get
			{
				EnsureChildControls();

				return contentPanel;
			}
		}
		/// <summary>
		/// Gets the panel, which holds the caption and the trigger.
		/// </summary>
		public Panel CaptionPanel
		{
			get
			{
				EnsureChildControls();

				return captionPanel;
			}
		}

		/// <summary>
		/// Gets the label containing the caption text
		/// </summary>
		protected Label CaptionLabel
		{
			get
			{
				EnsureChildControls();

				return captionLabel;
			}
		}

		/// <summary>
		/// Gets the deafult caption text.
		/// May be overriden by derived classes.
		/// </summary>
		protected virtual string DefaultCaption
		{
			get
			{
				return string.Empty;
			}
		}

		#endregion Properties

		#region Service methods

		/// <summary>
		/// Adds template or a label to the the caption panel
		/// </summary>
		protected virtual void PopulateCaptionPanel()
		{
			if (captionTemplate != null)
			{
				captionTemplate.InstantiateIn(captionPanel);
			}
			else
			{
				captionLabel = new Label();
				captionPanel.Controls.Add(captionLabel);
				captionLabel.Text = DefaultCaption;
				captionLabel.CssClass= captionLabelCssClass + " inline-block";
			}
		}
		/// <summary>
		/// Populates the content panel
		/// </summary>
		protected virtual void PopulateContentPanel()
		{
			if (content != null)
			{
				content.InstantiateIn(contentPanel);
			}
		}

		#endregion Service methods
	}
	/// <summary>
	/// Represents the button with a settable list of self-items
	/// Is the base for the CustomDropDownList.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.MenuButton")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/MenuButton.js")]
	public class MenuButton : RollupButton, IMenuButton, IPostBackEventHandler
	{

		#region Fields

		private const string defaultCssClass = "menuButton";
		private const string itemListCssClass = "menuButton-items";

		private System.Web.UI.WebControls.BulletedList itemList;

		private static readonly object commandEventKey = new object();

		#endregion Fields

		#region Events

		/// <summary>
		/// Occurs on click.
		/// </summary>
		public event CommandEventHandler Command
		{
			add { Events.AddHandler(commandEventKey, value); }
			remove { Events.RemoveHandler(commandEventKey, value); }
		}

		#endregion Events

		#region Operations

		#region IPostBackEventHandler Members

		/// <summary>
		/// Handles post-back event.
		/// </summary>
		/// <param name="eventArgument"></param>
		public virtual void RaisePostBackEvent(string eventArgument)
		{
			// The postback argument becomes the command name, with no command argument.
			CommandEventArgs e = new CommandEventArgs(eventArgument, null);
			onCommand(e);
		}

		#endregion IPostBackEventHandler Members

		#endregion Operations

		#region Control methods access

		/// <summary>
		/// Builds the CSS class for this control.
		/// </summary>
		/// <param name="cssClassBuilder">StringBuilder to append the classes to.</param>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		#endregion Control methods access

		#region Service methods

		/// <summary>
		/// Generates the item list to populate the content panel
		/// </summary>
		protected override void PopulateContentPanel()
		{
			// Items are held by this BulletedList, so Items and the data-binding properties all go
			// through it and need the child controls built first.
			itemList = new System.Web.UI.WebControls.BulletedList();
			ContentPanel.Controls.Add(itemList);
			itemList.CssClass= itemListCssClass;
		}
		/// <summary>
		/// Bubble event is used to notify the whole context that
		/// the command being raised by the contained control.
		/// </summary>
		/// <param name="source">Event source.</param>
		/// <param name="args">Event arguments.</param>
		protected override bool OnBubbleEvent(object source, EventArgs args)
		{
			CommandEventArgs cmdEventArgs = args as CommandEventArgs;
			// Any CommandEventArgs bubbling up from a child is raised as this control's Command
			// and stops bubbling here. Other events continue to the parent.
			if (cmdEventArgs != null)
			{
				onCommand(cmdEventArgs);
				return true;
			}
			else
			{
				return base.OnBubbleEvent(source, args);
			}
		}

		#endregion Service methods

		#region Properties

		/// <summary>
		/// Gets the item list itself.
		/// </summary>
		protected System.Web.UI.WebControls.BulletedList ItemList
		{
			get
			{
				EnsureChildControls();
				return itemList;
			}
		}
		#endregion Properties

		#region Emit events methods

		/// <summary>
		/// Rises the event on click.
		/// </summary>
		/// <param name="args"></param>
		protected virtual void onCommand(CommandEventArgs args)
		{
			CommandEventHandler handler = (CommandEventHandler)Events[commandEventKey];
			if (handler != null)
			{
				handler(this, args);
			}
		}

		#endregion Emit events methods

		#region IMenuButton Members

		/// <summary>
		/// Gets the item collection
		/// </summary>
		public ListItemCollection Items
		{
			get { return ItemList.Items; }
		}

		#endregion
	}
	/// <summary>
	/// Custom drop-down list is not the real drop-down list over the HTML standadt on, but
	/// a rollup button that behaves like the drop-down list.
	/// Any name or other subjects may be specified for it's items.
	/// On item select the post back is initiated.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.CustomDropDownList")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/CustomDropDownList.js")]
	[ValidationProperty("SelectedValue")]
	[ParseChildren(true, "Items")]
	public class CustomDropDownList : MenuButton, IDropDownList, IPostBackDataHandler
	{
		#region CSS classes

		private const string defaultCssClass = "customDropDownList";
		private const string currentValueLabelCssClass = "customDropDownList-sValLbl";
		private const string selectedValueHiddenFieldCssClass = "customDropDownList-sValHField";

		#endregion

		#region Attribute keys

		private const string dataAttributeValue = "data-value";

		#endregion Attribute keys

		#region Class properties

		private string selectedValue;
		private Label selectedValueLabel;
		private Converter<string, string> itemValueToTextConverter;

		#endregion Class properties

		#region IPostBackDataHandler Members

		/// <summary>
		/// Loads post back state.
		/// </summary>
		/// <param name="postDataKey">Key of the hidden field value in the form field collection.</param>
		/// <param name="postCollection">Form field collection.</param>
		/// <returns>true if the post data was changed; otherwise, false.</returns>
		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			if (postDataKey == null)
			{
				throw new ArgumentNullException("postDataKey");
			}
			if (postCollection == null)
			{
				throw new ArgumentNullException("postCollection");
			}

			// The hidden input is rendered with name UniqueID, so postDataKey is expected to be
			// that name. A missing field yields null, which counts as a change whenever a value
			// was held.
			string newValue = postCollection[postDataKey];
			if (newValue != selectedValue)
			{
				selectedValue = newValue;
				// Only the stored value changes here. RaisePostDataChangedEvent does nothing, so
				// SelectedIndexChanged fires only through RaisePostBackEvent.
				return true;
			}
			return false;
		}

		/// <summary>
		/// Not used.
		/// </summary>
		public void RaisePostDataChangedEvent()
		{
		}

		#endregion IPostBackDataHandler Members

		#region IPostBackEventHandler Members

		/// <summary>
		/// Event re-rises method.
		/// </summary>
		/// <param name="eventArgument"></param>
		public override void RaisePostBackEvent(string eventArgument)
		{
			// The event argument is ignored here. The new value is already in place from
			// LoadPostData, which runs before postback events.
			OnSelectedIndexChanged(EventArgs.Empty);
		}

		#endregion IPostBackEventHandler Members

		#region IDropDownList Members

		/// <summary>
		/// Gets or sets data text field.
		/// </summary>
		public string DataTextField
		{
			get { return ItemList.DataTextField; }
			set { ItemList.DataTextField = value; }
		}

		/// <summary>
		/// Gets or sets data text format string.
		/// </summary>
		public string DataTextFormatString
		{
			get { return ItemList.DataTextFormatString; }
			set { ItemList.DataTextFormatString = value; }
		}

		/// <summary>
		/// Gets or sets data value field.
		/// </summary>
		public string DataValueField
		{
			get { return ItemList.DataValueField; }
			set { ItemList.DataValueField = value; }
		}

		/// <summary>
		/// Gets or sets data source.
		/// </summary>
		public object DataSource
		{
			get { return ItemList.DataSource; }
			set { ItemList.DataSource = value; }
		}

		/// <summary>
		/// Gets or sets selected value.
		/// </summary>
		public virtual string SelectedValue
		{
			get
			{
				EnsureChildControls();
				// Null and empty are both treated as no selection, so the first item's value is
				// returned. With no items the result is an empty string, for example.
				if (!string.IsNullOrEmpty(selectedValue))
				{
					return selectedValue;
				}
				return Items.Count > 0 ? Items[0].Value : string.Empty;
			}
			set
			{
				EnsureChildControls();
				selectedValue = value;
			}
		}

		#endregion IDropDownList Members


		#region ACMP custom properties

		#region ClientScriptable

		/// <summary>
		/// Determines if values shall be case sensitive.
		/// </summary>
		[ClientPropertyName("areValuesCaseSensitive")]
		[ClientProperty]
		[DefaultValue(false)]
		public bool AreValuesCaseSensitive
		{
			get { return ViewStateAccessor.GetValue("AreValuesCaseSensitive", false); }
			set { ViewStateAccessor.SetValue("AreValuesCaseSensitive", value); }
		}

		/// <summary>
		/// Determines whether the client behvior should do post - back while the item
		/// focus is changed or not.
		/// </summary>
		[ClientPropertyName("autoPostBack")]
		[ClientProperty]
		[DefaultValue(false)]
		public bool AutoPostBack
		{
			get { return ViewStateAccessor.GetValue("AutoPostBack", false); }
			set { ViewStateAccessor.SetValue("AutoPostBack", value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether validation is performed when a Web server control
		/// causes the page to be posted to the server.
		/// </summary>
		[ClientPropertyName("causesValidation")]
		[ClientProperty]
		[DefaultValue(true)]
		public bool CausesValidation
		{
			get
			{
				return ViewStateAccessor.GetValue("CausesValidation", true);
			}
			set
			{
				ViewStateAccessor.SetValue("CausesValidation", value);
			}
		}

		/// <summary>
		/// Gets or sets the name of the validation group for which the selection list control causes validation.
		/// </summary>
		[ClientPropertyName("validationGroup")]
		[ClientProperty]
		[DefaultValue("")]
		public string ValidationGroup
		{
			get
			{
				return ViewStateAccessor.GetValue("ValidationGroup", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("ValidationGroup", value);
			}
		}

		#endregion ClientScriptable

		#region Non-ClientScriptable or serverside normally alive

		/// <summary>
		/// Converter to re-convert item value to the item text.
		/// </summary>
		public Converter<string, string> ItemValueToTextConverter
		{
			get { return itemValueToTextConverter; }
			set { itemValueToTextConverter = value; }
		}

		/// <summary>
		/// Gets or sets the width of the label that shows the selected value.
		/// </summary>
		public Unit SelectedValueLabelWidth
		{
			get
			{
				EnsureChildControls();

				// Requires the child controls, because the label is created in
				// PopulateCaptionPanel.
				return selectedValueLabel.Width;
			}
			set
			{
				EnsureChildControls();

				selectedValueLabel.Width = value;
			}
		}

		#endregion  Non-ClientScriptable or serverside normally alive

		#endregion ACMP custom properties

		#region Events

		private static readonly object selectedIndexChangedKey = new object();

		/// <summary>
		/// Occurs when the selected index changes.
		/// </summary>
		public event EventHandler SelectedIndexChanged
		{
			add { Events.AddHandler(selectedIndexChangedKey, value); }
			remove { Events.RemoveHandler(selectedIndexChangedKey, value); }
		}

		#endregion Events

		#region Control methods access

		/// <summary>
		/// Populates the title (the part of the control that is always visible) with
		/// another label, which will show the selected value
		/// </summary>
		protected override void PopulateCaptionPanel()
		{
			// The base adds either the template or the caption label first, so the selected-value
			// label always comes after it in the caption panel.
			base.PopulateCaptionPanel();
			selectedValueLabel = new Label();
			CaptionPanel.Controls.Add(selectedValueLabel);
			selectedValueLabel.CssClass= currentValueLabelCssClass + " inline-block";
		}

		/// <summary>
		/// Builds the CSS class for this control.
		/// </summary>
		/// <param name="cssClassBuilder">StringBuilder to append the classes to.</param>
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
		/// OnInit function.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Control state keeps the selected value across postbacks even when view state is
			// disabled on the page or the control.
			Page.RegisterRequiresControlState(this);
		}

		/// <summary>
		/// Loads control state.
		/// </summary>
		/// <param name="savedState">State.</param>
		protected override void LoadControlState(object savedState)
		{
			// A null state leaves selectedValue as it was set during this request.
			if (savedState != null)
			{
				Pair pair = savedState as Pair;
				if (pair != null)
				{
					base.LoadControlState(pair.First);
					selectedValue = (string)pair.Second;
				}
				else
				{
					// A non-Pair state is the bare string written by SaveControlState when the
					// base class had no state.
					selectedValue = (string)savedState;
				}
			}
		}

		/// <summary>
		/// Saves control state.
		/// </summary>
		/// <returns>State.</returns>
		protected override object SaveControlState()
		{
			// Runs on every request before rendering and also prepares what gets rendered. It
			// stamps each item with its value, picks the selected item and sets the label text.
			// The label is filled here rather than during render, so anything that changes Items
			// after this point is not reflected in the caption.
			EnsureChildControls();
			ListItem selItem = null;
			foreach (ListItem item in Items)
			{
				// Lets the client script read each item's value from the markup, because the list
				// items themselves only render their text.
				item.Attributes.Add(dataAttributeValue, item.Value);
				// When several items match, the last one wins. The match ignores case unless
				// AreValuesCaseSensitive is set, so "abc" selects an item with value "ABC" by
				// default.
				if (AreValuesEqual(item.Value, selectedValue))
				{
					selItem = item;
				}
			}

			if (selItem == null)
			{
				// A selected value that matches no item is kept, not dropped. A new item is
				// appended whose text comes from ItemValueToTextConverter, or is the value itself
				// when no converter is set.
				if (!string.IsNullOrEmpty(selectedValue))
				{					
					selItem = new ListItem(ConvertValueToText(selectedValue), selectedValue);
					Items.Add(selItem);
				}
				else if (Items.Count > 0)
				{
					selItem = Items[0];
					selectedValue = selItem.Value;
				}
			}

			if (selItem != null)
			{
				// Item text is HTML-encoded here before it goes into the Label.
				selectedValueLabel.Text = HttpUtility.HtmlEncode(selItem.Text);
			}
			else
			{
				// Reached only when there are no items and no selected value, so null is
				// normalised to an empty string.
				selectedValue = string.Empty;
				selectedValueLabel.Text = string.Empty;
			}

			object baseState = base.SaveControlState();
			// The state is a Pair only when the base class has state of its own, otherwise a bare
			// string. LoadControlState accepts both shapes, so the two methods must change
			// together.
			return (baseState != null) ? new Pair(baseState, selectedValue) : (object)selectedValue;
		}

		/// <summary>
		/// Renders contents of editbox control
		/// </summary>
		/// <param name="writer">Output HTML stream.</param>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// The hidden input carries the selected value back on postback, where LoadPostData
			// reads it. Its name must stay UniqueID.
			writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
			writer.AddAttribute(HtmlTextWriterAttribute.Class, selectedValueHiddenFieldCssClass);
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			writer.AddAttribute(HtmlTextWriterAttribute.Value, selectedValue);
			writer.RenderBeginTag(HtmlTextWriterTag.Input);
			writer.RenderEndTag();

			base.RenderContents(writer);
		}
		#endregion Control methods access

		#region Emit events methods

		/// <summary>
		/// Event is rised on selection index change
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[selectedIndexChangedKey];
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#endregion Emit events methods

		#region Service methods

		/// <summary>
		/// Determines whether two values are equal depending on AreValuesCaseSensitive
		/// property.
		/// </summary>
		/// <param name="value1">First value to compare.</param>
		/// <param name="value2">Second value to compare.</param>
		/// <returns>True if values are equal; otherwise, false.</returns>
		private bool AreValuesEqual(string value1, string value2)
		{
			// Ordinal comparison is used in both modes, so no culture rules apply to values.
			StringComparer comparer = AreValuesCaseSensitive ? StringComparer.Ordinal :
				StringComparer.OrdinalIgnoreCase;
			return comparer.Equals(value1, value2);
		}

		/// <summary>
		/// Converts value to text using a specified converter.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <returns>Converted value.</returns>
		private string ConvertValueToText(string value)
		{
			return itemValueToTextConverter == null ? value :
				itemValueToTextConverter(value);
		}

		#endregion Service methods
	}
}
