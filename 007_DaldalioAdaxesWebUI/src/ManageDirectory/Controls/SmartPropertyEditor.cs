/*
 * Shows one directory property as a list of per-value editor panels, which the user can add to and
 * remove from, and turns their contents into a property modification. On postback, OnInit rebuilds
 * the panels from JSON client state posted in a hidden field: the panel indexes, whether the
 * editor can be removed, and the default-value generating mode. Page_PreRenderComplete writes that
 * state back, so panel indexes carry over between round trips. DataBind(IDictionary) must supply
 * PropertyInfo before DataBindChildren fills panels from the data source, sets validators and
 * links, and binds the property-pattern icon and tooltip. GetModifications collects the non-null
 * panel values and their combined mask.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	#region Using Directives

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Configuration;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	using Interop.Adsi;
	using Interop.Adsi.PersistentObjects;
	using Interop.Adsi.PropertyPatterns;

	using Directory;
	using Utils;
	using Daldalio.Adaxes.Utils;
	using Web;
	using Web.Common;
	using Web.Common.Controls;
	using Web.Configuration;
	using Web.ManageDirectory;
	using Web.ManageDirectory.Controls;
	using Web.Script;
	using Web.UI;
	using Web.UI.Common;
	using Web.UI.Common.Controls;
	using Web.UI.ValueProcessors;
	using Web.Utils;
	using DropDownList = System.Web.UI.WebControls.DropDownList;
	using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
	using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
	using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
	using HtmlUtils = Daldalio.Adaxes.Web.Utils.HtmlUtils;
	using JavaScriptUtils = Daldalio.Adaxes.Web.Script.JavaScriptUtils;
	using DirectoryObjectInfo = Daldalio.Adaxes.Web.Common.DirectoryObjectInfo;

	#endregion

	/// <summary>
	/// A multivalued <see cref="PropertyEditor"/> that can be used 
	/// to edit multivalued properties or to add new property values.
	/// </summary>
	/// <seealso cref="ISmartPropertyEditorTemplate"/>
	public class SmartPropertyEditor : PropertyEditor, IPostBackEventHandler, ISmartPropertyEditor
	{
		#region Constants

		/// <summary>
		/// Specifies the CSS class, that is associated with the panel, that contains
		/// the value editors.
		/// </summary>
		protected const string ViewExamplesPanelCssClass = "smartEditor-examplesPnl";

		/// <summary>
		/// Appended after the base classes in BuildCssClass.
		/// </summary>
		private const string cssClass = "smartEditor";

		/// <summary>
		/// Container 1 holds container 2, which holds only ValueEditorPanel instances, followed by
		/// the add-link panel, so the add link renders below the values.
		/// </summary>
		private const string container1CssClass = "smartEditor-c1";
		private const string container2CssClass = "smartEditor-c2";
		private const string editorPanelCssClass = "smartEditor-ePanel";
		private const string editorInnerPanelCssClass = "smartEditor-eInnerPanel";
		private const string editorCssClass = "smartEditor-editor";
		private const string removeLinkCssClass = "smartEditor-removeLink";

		private const string propertyPatternsPanelCssClass = "smartEditor-ppPanel";
		private const string propertyPatternIconLinkCssClass = "smartEditor-ppIconLink";
		private const string propertyPatternIconCssClass = "smartEditor-ppIcon";

		private const string addLinkPanelCssClass = "smartEditor-addPanel";

		/// <summary>
		/// Used both to build the client postback reference in SaveClientState and to match the
		/// argument in RaisePostBackEvent, so the two must stay identical.
		/// </summary>
		private const string removeEditorEventArgument = "RemoveProperty";

		#endregion

		#region Controls

		/// <summary>
		/// Navigates nowhere and has no server handler; panels beyond the bound values appear on
		/// the server only through the Indexes list posted in client state.
		/// </summary>
		private HyperLink addLink;
		private Panel addLinkPanel;
		private Panel container1Panel;
		private Panel container2Panel;

		private Panel propertyPatternsPanel;
		private Label propertyPatternsSeparatorLabel;
		private SpriteIcon propertyPatternsIcon;
		private PropertyToolTip propertyPatternsToolTip;

		/// <summary>
		/// Carries the JSON client state. It is created in PopulatePropertyValuesCell, read in
		/// OnInit and DataBindChildren, and overwritten in Page_PreRenderComplete.
		/// </summary>
		private Web.UI.Common.Controls.HiddenField clientStateHiddenField;

		#endregion

		#region Fields

		/// <summary>
		/// Set only by DataBind(IDictionary). Until then it is null, and Required and Editable fall
		/// back to their own defaults.
		/// </summary>
		private PropertyInfo propertyInfo;
		/// <summary>
		/// Comes from the property pattern on first render or from client state on postback. It is
		/// serialized only when it differs from Normal.
		/// </summary>
		private PropertyPatternGenerateDefaultValueMode defaultValueGeneratingMode;

		/// <summary>
		/// True once LoadClientState has parsed a non-empty state; while true, DataBindChildren
		/// keeps the posted panels instead of rebuilding them, unless the editor is read-only.
		/// ResetValues clears it.
		/// </summary>
		private bool loadedFromClientState;

		/// <summary>
		/// Parsed in Configure, applied to each value-processor editor when it is created, and
		/// serialized into client state.
		/// </summary>
		private ValueEditorConfigurationOptions configOptions;

		#endregion

		#region IPostBackEventHandler Members

		/// <summary>
		/// When this method is overridden in a derived class, handles
		/// a postback event.
		/// </summary>
		/// <param name="eventArgument">
		/// <para>
		/// A <see cref="string"/> that represents an optional event argument to 
		/// pass to the event handler.
		/// </para>
		/// </param>
		/// <remarks>
		/// Supported event arguments
		/// <list type="bullet">
		/// <item>
		/// <term><see cref="SmartPropertyEditor.removeEditorEventArgument"/></term>
		/// </item>
		/// </list>
		/// </remarks>
		public void RaisePostBackEvent(string eventArgument)
		{
			// The comparison is ordinal, and any other argument is ignored.
			if (StringComparer.Ordinal.Equals(eventArgument, SmartPropertyEditor.removeEditorEventArgument))
			{
				// The editor does not remove itself; it bubbles the request up the control tree,
				// carrying the property name, for a containing control to handle.
				DirectoryPropertyEventArgs e = new DirectoryPropertyEventArgs(PropertyName);
				RaiseBubbleEvent(this, e);
			}
		}

		#endregion

		#region ISmartPropertyEditor Members

		string ISmartPropertyEditor.PropertyName
		{
			get { return PropertyName; }
		}

		bool ISmartPropertyEditor.Required
		{
			get { return Required; }
			set { Required = value; }
		}
		#endregion

		/// <summary>
		/// Binds a data source to the invoked server control and all its child controls.
		/// </summary>
		/// <exception cref="System.Web.HttpException"><see cref="PropertyInfo"/> is <see langword="null"/>.</exception>
		public override void DataBind()
		{
			// A null PropertyInfo means DataBind(IDictionary) was never called, and the child
			// binding below dereferences it unconditionally.
			if (PropertyInfo == null)
			{
				throw new HttpException(
					ExceptionHelper.FormatMessage(global::Resources.Strings.ErrorPropertyMustNotBeNullTemplate,
						"PropertyInfo")
				);
			}

			base.DataBind();
		}

		#region Protected methods

		/// <summary>
		/// Binds the child-controls.
		/// </summary>
		protected override void DataBindChildren()
		{
			// A display name that was configured explicitly is kept; otherwise it is looked up for
			// the target object's type in the nearest service schema.
			if (String.IsNullOrEmpty(PropertyDisplayName))
			{
				PropertyDisplayName = AdsiSchemaHelper.GetPropertyDisplayName(
					PropertyName,
					((DirectoryObjectInfo)ParentFormView.TargetObject).ObjectType,
					AdsiSchemaHelper.GetNearestServiceSchema(ParentFormView)
				);
			}

			if (Required)
			{
				HtmlUtils.AddCssClass(PropertyNameLabel, "bold");
			}

			// A second chance to load state from the hidden field's own value when OnInit found
			// nothing in the request form.
			if (!loadedFromClientState && !String.IsNullOrEmpty(clientStateHiddenField.Value))
			{
				LoadClientState(clientStateHiddenField.Value);
			}

			// Read-only editors always rebuild from the stored values, so posted indexes cannot
			// change what a read-only property shows.
			if (!loadedFromClientState || !Editable)
			{
				PopulateItemsFromDataSource();
			}

			// On postback the mode carried in client state takes precedence over the one in the
			// pattern.
			if (!loadedFromClientState && 
				PropertyInfo.PropertyPatternItemInfo != null && 
				PropertyInfo.PropertyPatternItemInfo.DefaultValueInfo != null)
			{
				this.defaultValueGeneratingMode = PropertyInfo.PropertyPatternItemInfo.DefaultValueInfo.GeneratingMode;
			}
			
			// Required validators exist only for multivalued or Required properties and start
			// enabled only when Required. With two or more panels, every one is enabled, so in a
			// non-required multivalued property a single empty panel passes, but an empty panel
			// among three fails.
			if (container2Panel.Controls.Count > 1)
			{
				foreach (ValueEditorPanel panel in container2Panel.Controls)
				{
					if (panel.RequiredValidator != null)
					{
						panel.RequiredValidator.Enabled = true;
					}
				}
			}

			// The only panel cannot be removed, so its remove link and the separator before the
			// pattern icon are hidden on the client.
			if (container2Panel.Controls.Count == 1 && !CanEditorBeRemoved)
			{
				ValueEditorPanel valueEditorPanel = (ValueEditorPanel)container2Panel.Controls[0];
				valueEditorPanel.RemoveLink.Style[HtmlTextWriterStyle.Display] = "none";
				propertyPatternsSeparatorLabel.Style[HtmlTextWriterStyle.Display] = "none";
			}

			// The add link is offered only when the schema is multivalued, the editor is editable,
			// and single-value mode is not forced.
			if (!PropertyInfo.SchemaInfo.MultiValued ||
				!Editable ||
				ForcePropertyBeSingleValue)
			{
				addLinkPanel.Visible = false;
			}
			else
			{
				addLinkPanel.Visible = true;
			}

			DataBindPropertyPatternInfoControls();

			base.DataBindChildren();
		}

		#endregion

		#region Overriden methods

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Post data reaches the hidden field only after Init, so the state is read straight
			// from the request form. The panels must exist this early so that their dynamic
			// editors receive view state and posted values.
			if (Page.IsPostBack)
			{
				EnsureChildControls();

				string clientStateString = Context.Request.Form[clientStateHiddenField.UniqueID];
				if (!String.IsNullOrEmpty(clientStateString))
				{
					LoadClientState(clientStateString);
				}
			}

			// Saving the state after all PreRender work means the serialized indexes match the
			// panels that are actually rendered.
			Page.PreRenderComplete += Page_PreRenderComplete;
		}

		private void Page_PreRenderComplete(object sender, EventArgs eventArgs)
		{
			if (Page != null && clientStateHiddenField != null)
			{
				clientStateHiddenField.Value = SaveClientState();
			}
		}
		/// <summary>
		/// Builds CSS class.
		/// </summary>
		/// <param name="cssClassBuilder"><see cref="StringBuilder"/></param>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, SmartPropertyEditor.cssClass);
		}

		protected override void PopulatePropertyValuesCell()
		{
			// The hidden field is created first with a fixed ID so that its UniqueID is stable
			// when OnInit reads it from the form.
			clientStateHiddenField = new Web.UI.Common.Controls.HiddenField();
			clientStateHiddenField.ID = "ClientState";
			PropertyValuesCell.Controls.Add(clientStateHiddenField);
			
			CreateContainer1Panel();

			CreatePropertyPatternsPanel();
		}

		protected override IList<string> AffectedPropertyNames
		{
			get { return new string[] { PropertyName }; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Initializes the property editor for modification by resetting all bound and
		/// non-bound values to their most recently saved state.
		/// </summary>
		/// <remarks>
		/// If the property editor is multivalued, previously added values are removed.
		/// </remarks>
		public override void ResetValues()
		{
			// Resetting clears the panels and the state flag, so the next DataBindChildren
			// repopulates from the data source instead of from posted state.
			EnsureChildControls();
			base.ResetValues();
			clientStateHiddenField.Value = null;
			loadedFromClientState = false;
			container2Panel.Controls.Clear();
		}

		/// <summary>
		/// Binds the specified directory object data to the property editor.
		/// </summary>
		/// <param name="data"><see cref="PropertyInfo"/> wrappers
		/// for all fetched properties (including <see cref="SmartPropertyEditor.PropertyName"/>
		/// property).</param>
		protected override void DataBind(IDictionary<string, PropertyInfo> data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			// The dictionary must contain this editor's property; a missing key raises
			// InvalidOperationException rather than binding nothing.
			if (!data.ContainsKey(PropertyName))
			{
				string message = ExceptionHelper.FormatMessage(
					global::Resources.Strings.ErrorInfoPropertyNotFetchedTemplate, PropertyName);
				throw new InvalidOperationException(message);
			}

			this.propertyInfo = data[PropertyName];

			// Runs the PropertyInfo null check and then DataBindChildren.
			DataBind();
		}

		/// <summary>
		/// Gets the property modifications based on the current values of the
		/// properties managed by this property editor.
		/// </summary>
		protected override PropertyModification[] GetModifications()
		{
			// The result is null when every panel is empty, and the modification is then built
			// with null values.
			ICollection<object> values = GetValues();
			
			// The panel masks are OR-ed together; for example, masks 1 and 4 give 5. A zero total
			// selects the constructor without a mask.
			int valueMask = 0;
			
			foreach (ValueEditorPanel valueEditorPanel in GetValueEditorPanels())
			{
				valueMask |= valueEditorPanel.Mask;
			}
			
			PropertyModification propertyModification;

			if (valueMask != 0)
			{
				propertyModification = new PropertyModification(PropertyName, values, valueMask);
			}
			else
			{
				propertyModification = new PropertyModification(PropertyName, values);
			}
			
			PropertyModification[] propertyModifications = new PropertyModification[] { propertyModification };

			return propertyModifications;
		}

		/// <summary>
		/// Configures the property editor at startup with additional settings brought
		/// from the property editor configuration data as the list of key/value pairs.
		/// </summary>
		/// <param name="parameters">The collection of key/value pairs containing
		/// configuration settings.</param>
		public override void Configure(KeyValueConfigurationCollection parameters)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}

			// The options are resolved against the current HTTP context before base.Configure
			// runs, and they are kept for editors created later.
			configOptions = ValueProcessor.EditorAdapter.ParseConfigurationOptions(parameters);

			if (configOptions != null)
			{
				configOptions.ResolveValueReferences(HttpContextImpl.GetCurrent(Context));
			}

			base.Configure(parameters);
		}

		/// <summary>
		/// Gets or sets a flag which forces the property to be single-valued, even though the object
		/// schema allows multi-valued properties.
		/// </summary>
		[DefaultValue(false)]
		public bool ForcePropertyBeSingleValue
		{
			// Stored in view state, so the value survives postbacks without being set again.
			get { return ViewStateAccessor.GetValue("ForcePropertyBeSingleValue", false); }
			set { ViewStateAccessor.SetValue("ForcePropertyBeSingleValue", value); }
		}

		/// <summary>
		/// Gets or sets a flag which forces the property to be disabled,
		/// even if <see cref="SmartPropertyEditor.Editable"/>
		/// and <see cref="PropertyInfo.Editable"/> allow to edit it.
		/// </summary>
		[DefaultValue(false)]
		public bool ForcePropertyBeDisabled
		{
			get { return ViewStateAccessor.GetValue("ForcePropertyBeDisabled", false); }
			set { ViewStateAccessor.SetValue("ForcePropertyBeDisabled", value); }
		}

		/// <summary>
		/// Gets or sets the property name.
		/// </summary>
		/// <value>The string value.</value>
		public virtual string PropertyName
		{
			get { return ViewStateAccessor.GetValue("PropertyName", String.Empty); }
			set { ViewStateAccessor.SetValue("PropertyName", value); }
		}

		/// <summary>
		/// Gets or sets a flag that indicates whether the property editor must contain
		/// at least one value or not.
		/// </summary>
		public bool Required
		{
			// A value set explicitly in view state wins. Otherwise this returns the bound
			// PropertyInfo.Required, or false before binding.
			get
			{
				bool def = false;
				if (propertyInfo != null)
				{
					def = propertyInfo.Required;
				}
				return ViewStateAccessor.GetValue("Required", def);
			}
			set { ViewStateAccessor.SetValue("Required", value); }
		}

		/// <summary>
		/// Gets the current directory object property info, bound to this property editor.
		/// </summary>
		public PropertyInfo PropertyInfo
		{
			get { return propertyInfo; }
		}

		#endregion

		#region Protected Properties

		/// <summary>
		/// Gest a flag indicating whether the container value editor controls.
		/// </summary>
		protected override bool ContainsEditableControls
		{
			get
			{
				// A read-only editor still counts as containing editable controls when its bound
				// property is marked modified.
				return Editable || (PropertyInfo != null && PropertyInfo.IsModified);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this property editor is editable.
		/// </summary>
		protected virtual bool Editable
		{
			get
			{
				// ForcePropertyBeDisabled overrides everything; an unbound editor (PropertyInfo
				// null) counts as editable.
				if (ForcePropertyBeDisabled)
				{
					return false;
				}

				if (PropertyInfo != null && !PropertyInfo.Editable)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Gets the first container panel.
		/// </summary>
		protected Panel Container1Panel
		{
			get
			{
				EnsureChildControls();
				return container1Panel;
			}
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Looked up again on every access from the page's factory, keyed by property name.
		/// </summary>
		private ValueProcessor ValueProcessor
		{
			get
			{
				ValueProcessorFactory valueProcessorFactory = ValueProcessorFactory.GetCurrent(Page, true);
				return valueProcessorFactory.GetValueProcessor(PropertyName);
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Gets a list of the property values, that are combined according to the
		/// algorithm of the target property combining.
		/// </summary>
		/// <returns>
		/// A list of the values or <see langword="null"/>.
		/// </returns>
		protected virtual IList<object> GetValues()
		{
			// Null panel values are skipped, and an empty result becomes null rather than an empty
			// list.
			List<object> lst = new List<object>();
			foreach (ValueEditorPanel panel in GetValueEditorPanels())
			{
				object value = panel.Value;
				if (value != null)
				{
					lst.Add(value);
				}
			}

			if (lst.Count > 0)
			{
				return lst.AsReadOnly();
			}

			return null;
		}

		/// <summary>
		/// Overridable so that derived editors can supply their own panel type; index is the
		/// panel's persistent identity.
		/// </summary>
		internal virtual ValueEditorPanel CreateValueEditorPanel(int index)
		{
			return new ValueEditorPanel(index, this);
		}

		/// <summary>
		/// Returns the live child collection of container 2, so callers see panels as they are
		/// added or removed.
		/// </summary>
		internal ControlCollection GetValueEditorPanels()
		{
			EnsureChildControls();

			return container2Panel.Controls;
		}

		#endregion

		#region Private methods

		private void CreateContainer1Panel()
		{
			container1Panel = new Panel();
			container1Panel.CssClass = container1CssClass;
			PropertyValuesCell.Controls.Add(container1Panel);

			CreateContainer2Panel();

			CreateAddLinkPanel();
		}

		private void CreateContainer2Panel()
		{
			container2Panel = new Panel();
			container2Panel.CssClass = container2CssClass;
			container1Panel.Controls.Add(container2Panel);
		}

		private void CreateAddLinkPanel()
		{
			addLinkPanel = new Panel();
			addLinkPanel.CssClass = addLinkPanelCssClass;
			container1Panel.Controls.Add(addLinkPanel);
			
			addLink = new HyperLink();
			addLink.Text = global::Resources.Strings.Add;
			addLink.NavigateUrl = "javascript:{}";
			addLink.CssClass = "link";
			addLinkPanel.Controls.Add(addLink);
		}

		/// <summary>
		/// Builds, in order, the separator, a link with ID "PPLink" wrapping the icon, and a
		/// tooltip targeted at that link ID. Everything starts visible, and
		/// DataBindPropertyPatternInfoControls decides visibility later.
		/// </summary>
		private void CreatePropertyPatternsPanel()
		{
			propertyPatternsPanel = new Panel();
			propertyPatternsPanel.CssClass = propertyPatternsPanelCssClass;
			PropertyValuesCell.Controls.Add(propertyPatternsPanel);

			propertyPatternsSeparatorLabel = new Label();
			propertyPatternsSeparatorLabel.Text = "|";
			propertyPatternsPanel.Controls.Add(propertyPatternsSeparatorLabel);
			
			HyperLink link = new HyperLink();
			link.ID = "PPLink";
			link.NavigateUrl = "javascript:{}";
			link.CssClass = propertyPatternIconLinkCssClass;
			propertyPatternsPanel.Controls.Add(link);

			propertyPatternsIcon = new SpriteIcon();
			link.Controls.Add(propertyPatternsIcon);
			propertyPatternsIcon.CssClass = propertyPatternIconCssClass;

			// The icon is 16 pixels wide, and IconIndex selects a PropertyPatternIconIndex entry.
			propertyPatternsIcon.IconWidth = 16;
			propertyPatternsIcon.IconIndex = PropertyPatternIconIndex.Normal;

			propertyPatternsToolTip = new PropertyToolTip();
			propertyPatternsToolTip.TargetControlID = link.ID;
			propertyPatternsPanel.Controls.Add(propertyPatternsToolTip);
		}

		/// <summary>
		/// Fill page controls from <see cref="SmartPropertyEditor.PropertyInfo"/>.
		/// </summary>
		private void PopulateItemsFromDataSource()
		{
			// At least one panel always exists. No stored values gives one empty panel with index
			// 0, and n values give panels 0 to n-1 in value order.
			EnsureChildControls();

			if (container2Panel.Controls.Count > 0)
			{
				container2Panel.Controls.Clear();
			}

			if (PropertyInfo.Values.Count == 0)
			{
				CreateAndAddItemInternal(0);
				return;
			}

			int i = 0;
			foreach (object value in PropertyInfo.Values)
			{
				ValueEditorPanel panel = CreateAndAddItemInternal(i);
				SetValueFromDataSource(panel, value);
				++i;
			}

		}

		/// <summary>
		/// Overridable point where a stored value is placed into a newly created panel.
		/// </summary>
		internal virtual void SetValueFromDataSource(ValueEditorPanel valueEditorPanel, object value)
		{
			valueEditorPanel.Value = value;
		}

		/// <summary>
		/// Inserts before the first panel with a larger Index, keeping ascending order whatever the
		/// call order. For example, with indexes 0, 2 and 5, adding 3 gives 0, 2, 3, 5, and adding
		/// 2 again places it after the existing 2.
		/// </summary>
		private ValueEditorPanel CreateAndAddItemInternal(int index)
		{
			EnsureChildControls();

			ValueEditorPanel panel = CreateValueEditorPanel(index);
			panel.CssClass = editorPanelCssClass;

			int pos = 0;
			for (; pos < container2Panel.Controls.Count; pos++)
			{
				ValueEditorPanel oldPanel = (ValueEditorPanel)container2Panel.Controls[pos];
				if (oldPanel.Index > index)
				{
					break;
				}
			}

			container2Panel.Controls.AddAt(pos, panel);

			return panel;
		}

		private void DataBindPropertyPatternInfoControls()
		{
			// Words in tooltip texts longer than 50 characters are truncated by TruncateString.
			propertyPatternsToolTip.Width = new Unit(320, UnitType.Pixel);
			propertyPatternsToolTip.StringMaxLength = 50;
			if (PropertyInfo.PropertyPatternItemInfo != null)
			{
				// The pattern hint becomes the editor's own tooltip.
				ToolTip = PropertyInfo.PropertyPatternItemInfo.Hint;
			}

			// Hidden by default; only the two pattern info modes below can show it.
			propertyPatternsPanel.Visible = false;

			if (PropertyInfo.PropertyPatternItemInfo != null)
			{
				switch (PropertyInfo.PropertyPatternItemInfo.PropertyInfoMode)
				{
					case ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_PATTERNINFO:
						{
							// The icon appears only when there is something to list: a default
							// value, at least one constraint, or a required flag.
							bool showDecorator = (PropertyInfo.PropertyPatternItemInfo.DefaultValueInfo != null ||
												  PropertyInfo.PropertyPatternItemInfo.Constraints.Count > 0 ||
												  PropertyInfo.PropertyPatternItemInfo.IsPropertyRequired);
							if (showDecorator)
							{
								propertyPatternsPanel.Visible = true;
                                propertyPatternsToolTip.DataSource = PropertyInfo.PropertyPatternItemInfo;
                                propertyPatternsIcon.AlternateText = global::Resources.Strings.ValueGeneratingConstraints;
                                propertyPatternsIcon.ToolTip = global::Resources.Strings.ValueGeneratingConstraints;

								// Without editing or auto-generation, the tooltip shows the
								// default expression without the Set/Generate/Disable links.
								if (!Editable || !ParentFormView.ValueAutoGenerationEnabled)
								{
									propertyPatternsToolTip.HideLinks();
								}

								// A DisableGeneration generating mode shows the pattern icon in its disabled
								// state.
								if (PropertyInfo.PropertyPatternItemInfo.DefaultValueInfo != null &&
									PropertyInfo.PropertyPatternItemInfo.DefaultValueInfo.GeneratingMode ==
									PropertyPatternGenerateDefaultValueMode.DisableGeneration)
								{
									this.propertyPatternsIcon.IconIndex = PropertyPatternIconIndex.Disabled;
								}
							}
						} break;
					// In help mode DataSource stays null, so the tooltip renders the custom help
					// text instead of the default-value and constraint sections.
					case ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_HELP:
						{
							propertyPatternsPanel.Visible = true;
							propertyPatternsIcon.IconIndex = PropertyPatternIconIndex.Help;
							propertyPatternsToolTip.CustomHtml = PropertyInfo.PropertyPatternItemInfo.CustomHelpText;
							propertyPatternsIcon.AlternateText = global::Resources.Strings.Help;
							propertyPatternsIcon.ToolTip = global::Resources.Strings.Help;
						} break;
				}
			}
		}

		#region Client state

		/// <summary>
		/// Always clears the panels first. An empty string yields one panel with index 0 and leaves
		/// loadedFromClientState false. Argument, cast or invalid-operation errors while reading
		/// the JSON also add a panel with index 0, and the flag stays false, so DataBindChildren
		/// later repopulates from the data source.
		/// </summary>
		private void LoadClientState(string str)
		{
			EnsureChildControls();

			if (container2Panel.Controls.Count > 0)
			{
				container2Panel.Controls.Clear();
			}

			try
			{
				if (String.IsNullOrEmpty(str))
				{
					CreateAndAddItemInternal(0);
				}
				else
				{
					// Expects CanEditorBeRemoved as a bool, Indexes as an array of ints, and
					// DefaultValueGeneratingMode as a value castable to the enum.
					Dictionary<string, object> map = JavaScriptUtils.Deserialize<Dictionary<string, object>>(str);
					if (map.ContainsKey("CanEditorBeRemoved"))
					{
						CanEditorBeRemoved = (bool)map["CanEditorBeRemoved"];
					}

					object objIndex;
					if (map.TryGetValue("Indexes", out objIndex))
					{
						ArrayList indexes = (ArrayList)objIndex;
						// Each posted index creates one panel; the sorted insert orders them by
						// index even if the posted list is not sorted.
						foreach (int index in indexes)
						{
							CreateAndAddItemInternal(index);
						}
					}

					//we can't get this information after we already create childs in postback
					if (map.ContainsKey("DefaultValueGeneratingMode"))
					{
						defaultValueGeneratingMode = (PropertyPatternGenerateDefaultValueMode)map["DefaultValueGeneratingMode"];
					}
					else
					{
						// Normal is the default and is never serialized, so its absence means
						// Normal.
						defaultValueGeneratingMode = PropertyPatternGenerateDefaultValueMode.Normal;
					}

					// Set only after all keys have been read, so a failed parse never marks the
					// state as loaded.
					loadedFromClientState = true;
				}
			}
			catch (ArgumentException)
			{
				CreateAndAddItemInternal(0);
			}
			catch (InvalidCastException)
			{
				CreateAndAddItemInternal(0);
			}
			catch (InvalidOperationException)
			{
				CreateAndAddItemInternal(0);
			}
		}

		/// <summary>
		/// Of the keys written here, LoadClientState reads back only CanEditorBeRemoved, Indexes
		/// and DefaultValueGeneratingMode. The others (PropertyInfo, RangeConstraintExist,
		/// RemovePropertyEventReference, ConfigOptions) go to the page only.
		/// </summary>
		private string SaveClientState()
		{
			Dictionary<string, object> map = new Dictionary<string,object>();
			map.Add("PropertyInfo", PropertyInfo);

			if (FindValueRangeConstraint() != null)
			{
				map.Add("RangeConstraintExist", true);
			}

			if (CanEditorBeRemoved)
			{
				map.Add("CanEditorBeRemoved", true);

				PostBackOptions removeOptions = new PostBackOptions(
					this, SmartPropertyEditor.removeEditorEventArgument
				);

				// The script posts back to this control with the remove argument, which reaches
				// RaisePostBackEvent.
				string removePropertyEventReference = Page.ClientScript.GetPostBackEventReference(removeOptions);
				map.Add("RemovePropertyEventReference", removePropertyEventReference);
			}

			// Indexes are listed in panel order, which is ascending because of the sorted insert.
			List<int> indexes = new List<int>(container2Panel.Controls.Count);
			foreach (ValueEditorPanel valueEditorPanel in container2Panel.Controls)
			{
				indexes.Add(valueEditorPanel.Index);
			}
			map.Add("Indexes", indexes);

			if (defaultValueGeneratingMode != PropertyPatternGenerateDefaultValueMode.Normal)
			{
				map.Add("DefaultValueGeneratingMode", defaultValueGeneratingMode);
			}

			if (configOptions != null)
			{
				map.Add("ConfigOptions", (Dictionary<string, object>)configOptions.GetUrlEncodedParams());
			}

			return JavaScriptUtils.Serialize(map);
		}

		#endregion

		/// <summary>
		/// Returns the first value-range constraint of the bound pattern, or null when there is no
		/// pattern or no such constraint. The same result decides both the RangeConstraintExist
		/// flag and whether each panel uses a drop-down.
		/// </summary>
		private ValueRangeConstraintInfo FindValueRangeConstraint()
		{
			if (PropertyInfo == null || PropertyInfo.PropertyPatternItemInfo == null)
			{
				return null;
			}

			foreach (PropertyPatternConstraintInfo constraint in PropertyInfo.PropertyPatternItemInfo.Constraints)
			{
				if (constraint.ConstraintType == ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE)
				{
					ValueRangeConstraintInfo valueRangeConstraint = (ValueRangeConstraintInfo)constraint;
					return valueRangeConstraint;
				}
			}

			return null;
		}

		#endregion

		/// <summary>
		/// Property tooltip which displays property limitation. Can also accept custom html from <see cref="PropertyPatternItemInfo"/>.
		/// </summary>
		[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/PropertyToolTip.js")]
		[ClientScriptComponentType("Daldalio.Adaxes.PropertyToolTip")]
		private class PropertyToolTip : ToolTip
		{
			#region Constants

			/// <summary>
			/// Appended in BuildCssClass to whatever the base tooltip builds.
			/// </summary>
			private const string cssClass = "ppToolTip";

			private const string titleLabelCssClass = "ppToolTip-title";

			private const string defaultValueCssClass = "ppToolTip-defaultValue";
			private const string hrPanelCssClass = "ppToolTip-hr";
			private const string errorPanelCssClass = "ppToolTip-error";

			private const string linksPanelCssClass = "ppToolTip-links";

			private const string trucatedStringSuffix = "...";
			#endregion

			#region Static fields

			/// <summary>
			/// Matches a %...% reference with an optional numeric part and an optional
			/// single-character part, such as "%name%" or "%name,3%". A default value containing
			/// one is treated as a generating expression.
			/// </summary>
			private static readonly Regex referenceRegExp = new Regex(@"%[^,%]+(?:(?:,[0-9]+)(?:,.)?)?%",
																	  RegexOptions.Multiline | RegexOptions.Compiled);
			/// <summary>
			/// Word separators for TruncateString are any whitespace character or '+'.
			/// </summary>
			private static readonly Regex spacingSeparatorRegExp = new Regex(@"[\s\+]",
																			 RegexOptions.Multiline | RegexOptions.Compiled);

			#endregion

			#region Fields

			private int stringMaxLength;
			private PropertyPatternItemInfo dataSource;

			/// <summary>
			/// Cleared by HideLinks. Because this is a plain field, it must be set on each request
			/// before child controls are created.
			/// </summary>
			private bool showLinks = true;

			#endregion

			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyToolTip"/> class.
			/// </summary>
			public PropertyToolTip()
			{
				HideIfClickOnMe = false;
			}


			#region Protected methods

			/// <summary>
			/// With no DataSource, the CustomHtml string is added as literal markup and nothing
			/// else is built. Otherwise it builds a title, an optional default-value section, an
			/// optional divider, and an optional constraints list.
			/// </summary>
			protected override void CreateChildControls()
			{
				// Custom html
				if (DataSource == null)
				{
					CssClass = HtmlUtils.AddCssClass(CssClass, "customHtmlContainer");
					Controls.Add(new LiteralControl(CustomHtml));
					return;
				}

				if (dataSource.PropertyPatternDisplayNames.Count > 0)
				{
					Label titleLabel = new Label();
					Controls.Add(titleLabel);
					titleLabel.CssClass = PropertyToolTip.titleLabelCssClass;
					titleLabel.Text = String.Join(", ", dataSource.PropertyPatternDisplayNames.ToArray()); 
				}

				// Adding first section "Default values" for generators
				if (DataSource.DefaultValueInfo != null)
				{
					Panel defValuesPanel = new Panel();
					defValuesPanel.CssClass = PropertyToolTip.defaultValueCssClass;
					Controls.Add(defValuesPanel);

					Label defValuesTitleLabel = new Label();
					defValuesTitleLabel.Text = global::Resources.Strings.DefaultValuesTitle;
					defValuesTitleLabel.Style[HtmlTextWriterStyle.FontWeight] = "bold";
					defValuesPanel.Controls.Add(defValuesTitleLabel);

					defValuesPanel.Controls.Add(new LiteralControl("<br/>"));

					Label exprLabel = new Label();
					defValuesPanel.Controls.Add(exprLabel);
					exprLabel.Controls.Add(new LiteralControl(global::Resources.Strings.GeneratingExpression + " "));

					Label exprDefValueLabel = new Label();
					exprDefValueLabel.CssClass = PropertyToolTip.defaultValueCssClass;
					// The expression is truncated first and then HTML-encoded, so the truncation
					// length counts raw characters.
					exprDefValueLabel.Text = Context.Server.HtmlEncode(TruncateString(DataSource.DefaultValueInfo.ParsedDefaultValue.ToString()));
					exprLabel.Controls.Add(exprDefValueLabel);

					if (showLinks)
					{
						Panel linkPanel = new Panel();
						linkPanel.CssClass = linksPanelCssClass;
						linkPanel.Style[HtmlTextWriterStyle.TextAlign] = "right";
						defValuesPanel.Controls.Add(linkPanel);

						string enableText;
						// A non-string default value never matches the reference pattern, so it
						// gets only the Set link.
						string defValue = DataSource.DefaultValueInfo.DefaultValue as string;
						if (defValue != null && referenceRegExp.IsMatch(defValue))
						{
							HyperLink disableHyperLink = new HyperLink();
							disableHyperLink.NavigateUrl = "javascript:{}";
							disableHyperLink.Text = global::Resources.Strings.Disable;
							linkPanel.Controls.Add(disableHyperLink);

							linkPanel.Controls.Add(new LiteralControl("&nbsp;|&nbsp;"));

							enableText = global::Resources.Strings.Generate;
						}
						else
						{
							enableText = global::Resources.Strings.Set;
						}

						HyperLink enableHyperLink = new HyperLink();
						enableHyperLink.NavigateUrl = "javascript:{}";
						enableHyperLink.Text = enableText;
						linkPanel.Controls.Add(enableHyperLink);
					}

					// Starts hidden; nothing in this class shows or fills it.
					Panel errorPanel = new Panel();
					errorPanel.Style[HtmlTextWriterStyle.Display] = "none";
					errorPanel.CssClass = errorPanelCssClass;
					defValuesPanel.Controls.Add(errorPanel);
				}

				// Adding divider for constraints
				if (DataSource.DefaultValueInfo != null)
				{
					if (DataSource.Constraints.Count > 0 || DataSource.IsPropertyRequired)
					{
						Panel hrPanel = new Panel();
						hrPanel.CssClass = PropertyToolTip.hrPanelCssClass;
						Controls.Add(hrPanel);
					}
				}

				// Adding second section "Constraints" for constraints
				if (DataSource.Constraints.Count > 0 || DataSource.IsPropertyRequired)
				{
					Panel constraintsPanel = new Panel();
					Controls.Add(constraintsPanel);

					Label constrainsTitleLabel = new Label();
					constrainsTitleLabel.Text = global::Resources.Strings.ConstraintsTitle;
					constrainsTitleLabel.Style[HtmlTextWriterStyle.FontWeight] = "bold";
					constraintsPanel.Controls.Add(constrainsTitleLabel);

					BulletedList constraintsBulletedList = new BulletedList();

					// The required notice comes first, followed by each constraint description,
					// truncated.
					if (DataSource.IsPropertyRequired)
					{
						constraintsBulletedList.Items.Add(global::Resources.Strings.PropertyRequired);
					}

					foreach (PropertyPatternConstraintInfo constraint in DataSource.Constraints)
					{
						constraintsBulletedList.Items.Add(TruncateString(constraint.Description));
					}

					constraintsPanel.Controls.Add(constraintsBulletedList);
				}
			}



			/// <summary>
			/// Builds the CSS class.
			/// </summary>
			protected override void BuildCssClass(StringBuilder cssClassBuilder)
			{
				if (cssClassBuilder == null)
				{
					throw new ArgumentNullException("cssClassBuilder");
				}

				base.BuildCssClass(cssClassBuilder);
				HtmlUtils.AddCssClass(cssClassBuilder, PropertyToolTip.cssClass);
			}

			#endregion

			#region Public properties

			/// <summary>
			/// Kept in view state, unlike DataSource and StringMaxLength, which are plain fields
			/// and must be set again before each child creation.
			/// </summary>
			public string CustomHtml
			{
				get { return ViewStateAccessor.GetValue("CustomHtml", String.Empty); }
				set { ViewStateAccessor.SetValue("CustomHtml", value); }
			}

			public PropertyPatternItemInfo DataSource
			{
				get { return dataSource; }
				set { dataSource = value; }
			}

			public int StringMaxLength
			{
				get { return stringMaxLength; }
				set { stringMaxLength = value; }
			}

			public void HideLinks()
			{
				showLinks = false;
			}

			#endregion

			#region Private methods

			/// <summary>
			/// Returns the string unchanged when the limit is 0 or no word exceeds it. Otherwise it
			/// keeps every word before the first long word, each with its one separator, plus
			/// StringMaxLength characters of that word, minus the suffix length, and then appends
			/// "...". Example with limit 5 and "ab verylongword": the length is 3 + 5 = 8, so the
			/// result is "ab ve...". Consecutive separators produce empty words that still count
			/// one character each.
			/// </summary>
			private string TruncateString(string originalString)
			{
				if (StringMaxLength == 0)
				{
					return originalString;
				}

				string[] stringWords = spacingSeparatorRegExp.Split(originalString);


				int wordIndex = -1;
				int i;
				for (i = 0; i < stringWords.Length; i++)
				{
					if (stringWords[i].Length > StringMaxLength)
					{
						wordIndex = i;
						break;
					}
				}

				if (wordIndex < 0)
				{
					return originalString;
				}

				int truncatedLength = 0;
				for (int k = 0; k < wordIndex; k++)
				{
					truncatedLength += stringWords[k].Length + 1;
				}
				truncatedLength += StringMaxLength;

				return originalString.Substring(0, truncatedLength - trucatedStringSuffix.Length) + trucatedStringSuffix;
			}
			#endregion
		}

		/// <summary>
		/// One value's row: an input control, a remove link, optional validators, and a panel that
		/// clears floats. Index is the identity saved in client state, and all child IDs derive
		/// from it.
		/// </summary>
		internal class ValueEditorPanel : Panel
		{
			#region Constants

			/// <summary>
			/// For index 3, IDs become "InCtrl3", "InCtrl3_rVal", "InCtrl3_cVal0", and
			/// "InCtrl3_cVal0_Ex" for the extender.
			/// </summary>
			private const string requiredValidatorSuffix = "_rVal";
			private const string constraintValidatorSuffix = "_cVal";
			private const string calloutExtenderSuffix = "_Ex";

			#endregion

			#region Fields

			private readonly int index;
			private readonly SmartPropertyEditor parentEditor;

			#endregion

			#region Controls

			private WebControl valueEditor;
			private HyperLink removeLink;
			private RequiredValidator requiredValidator;

			#endregion

			#region Controls state flags

			private bool valueRangeControlWasCreated;
			#endregion

			public ValueEditorPanel(int index, SmartPropertyEditor parentEditor)
			{
				this.index = index;
				this.parentEditor = parentEditor;
			}

			/// <summary>
			/// Ensures children exist on every request, even when no property accessor has touched
			/// them.
			/// </summary>
			protected override void OnLoad(System.EventArgs e)
			{
				base.OnLoad(e);
				EnsureChildControls();
			}

			#region Properties

			public int Index
			{
				get
				{
					return index;
				}
			}

			public RequiredValidator RequiredValidator
			{
				get
				{
					EnsureChildControls();
					return requiredValidator;
				}
			}

			public HyperLink RemoveLink
			{
				get
				{
					EnsureChildControls();
					return removeLink;
				}
			}

			/// <summary>
			/// In drop-down mode this returns the selected item's value string, not its display
			/// text, and the leading empty item maps to null. Otherwise the value processor's
			/// adapter reads the editor.
			/// </summary>
			public virtual object Value
			{
				get
				{
					EnsureChildControls();

					if (valueRangeControlWasCreated)
					{
						string str = ((DropDownList)valueEditor).Text;
						if (!String.IsNullOrEmpty(str))
						{
							return str;
						}
						return null;
					}
					else
					{
						return parentEditor.ValueProcessor.EditorAdapter.GetValue(valueEditor);
					}
				}
				set
				{
					EnsureChildControls();

					// The value is converted to its string form, and an item with that exact value
					// is selected; the loop does not stop, so the last match wins. A value missing
					// from the list is appended with its display text and selected, so stored
					// values outside the range still show. Null maps to the leading empty item.
					if (valueRangeControlWasCreated)
					{
						PropertyValueConverter converter = CreateValueConverter();

						string propValue = value == null ? String.Empty : converter.ConvertToString(value);

						DropDownList editor = (DropDownList)valueEditor;
						bool found = false;
						for (int i = 0; i < editor.Items.Count; i++)
						{
							ListItem item = editor.Items[i];
							if (StringComparer.Ordinal.Equals(item.Value, propValue))
							{
								editor.SelectedIndex = i;
								found = true;
							}
						}
						if (!found)
						{
							string propDisplayString = value == null ? String.Empty : converter.ConvertToDisplayString(value);
							ListItem item = new ListItem(propDisplayString, propValue);
							editor.Items.Add(item);
							editor.SelectedIndex = editor.Items.Count - 1;
						}
					}
					else
					{
						parentEditor.ValueProcessor.EditorAdapter.SetValue(valueEditor, value);
					}
				}
			}

			/// <summary>
			/// Drop-down editors never contribute mask flags.
			/// </summary>
			public int Mask
			{
				get
				{
					EnsureChildControls();

					if (valueRangeControlWasCreated)
					{
						return 0;
					}

					return parentEditor.ValueProcessor.EditorAdapter.GetValueMaskFlags(valueEditor);
				}
			}

			public SmartPropertyEditor ParentEditor
			{
				get
				{
					return parentEditor;
				}
			}

			protected WebControl ValueEditor
			{
				get
				{
					EnsureChildControls();
					return valueEditor;
				}
			}

			#endregion

			/// <summary>
			/// Raises DataBinding and makes sure children exist, but never binds the child controls
			/// themselves.
			/// </summary>
			public override void DataBind()
			{
				OnDataBinding(EventArgs.Empty);
				EnsureChildControls();
			}

			/// <summary>
			/// The input control must come first, because every validator takes its
			/// ControlToValidate and ID from valueEditor.ID.
			/// </summary>
			protected override void CreateChildControls()
			{
				AddInputControl();

				AddRemoveLink();

				AddRequiredValidator();

				AddConstraintValidators();

				AddClearPanel();
			}

			#region Validators

			/// <summary>
			/// Skipped for read-only or unbound editors. A schema length validator, when there is a
			/// minimum or maximum, takes number 0, and each pattern constraint then gets the next
			/// number. Every validator is paired with a callout extender.
			/// </summary>
			protected virtual void AddConstraintValidators()
			{
				if (!parentEditor.Editable)
				{
					return;
				}

				var propertyInfo = parentEditor.PropertyInfo;
				if (propertyInfo == null)
				{
					return;
				}

				int idCounter = 0;

				if (propertyInfo.SchemaInfo.MinLength > 0 || propertyInfo.SchemaInfo.MaxLength > 0)
				{
					ValueLengthValidator validator = new ValueLengthValidator();
					validator.ID = valueEditor.ID + constraintValidatorSuffix + idCounter.ToString(CultureInfo.InvariantCulture);
					validator.MinLength = propertyInfo.SchemaInfo.MinLength;
					validator.MaxLength = propertyInfo.SchemaInfo.MaxLength;
					validator.ErrorMessage = global::Resources.Strings.SchemaConstraintViolation;
					InitValidatorCommonProperties(validator);
					Controls.Add(validator);

					ValidatorCalloutExtender calloutExtender = new ValidatorCalloutExtender();
					InitValidatorExtenderCommonProperties(calloutExtender, validator);
					calloutExtender.ErrorDescription = GetSchemaValueLengthErrorDescription(
						propertyInfo.SchemaInfo.MinLength, propertyInfo.SchemaInfo.MaxLength
					);
					Controls.Add(calloutExtender);

					++idCounter;
				}
				if (propertyInfo.PropertyPatternItemInfo != null)
				{
					foreach (PropertyPatternConstraintInfo constraint in propertyInfo.PropertyPatternItemInfo.Constraints)
					{
						BaseConstraintValidator validator = BaseConstraintValidator.CreateValidator(
							constraint, propertyInfo.Name, propertyInfo.SchemaInfo.Syntax);

						validator.ID = valueEditor.ID + constraintValidatorSuffix + idCounter.ToString(CultureInfo.InvariantCulture);
						InitValidatorCommonProperties(validator);
						Controls.Add(validator);

						ValidatorCalloutExtender calloutExtender = new ValidatorCalloutExtender();
						calloutExtender.ErrorDescription = validator.ErrorDescription;
						InitValidatorExtenderCommonProperties(calloutExtender, validator);
						Controls.Add(calloutExtender);

						++idCounter;
					}
				}
			}

			#endregion

			#region Helper methods

			/// <summary>
			/// The leading empty item lets the user pick no value, which Value turns into null.
			/// </summary>
			protected virtual DropDownList CreateValueRangeControl(ValueRangeConstraintInfo rangeConstraint)
			{
				DropDownList list = new DropDownList();
				var converter = CreateValueConverter();

				list.Items.Add(string.Empty);
				foreach (object choice in rangeConstraint.Values)
				{
					list.Items.Add(new ListItem(converter.ConvertToDisplayString(choice), converter.ConvertToString(choice)));
				}

				return list;
			}

			/// <summary>
			/// With Display None, errors appear only through the callout extenders. The validation
			/// group comes from the parent form view.
			/// </summary>
			protected void InitValidatorCommonProperties(Web.UI.Common.Controls.BaseValidator validator)
			{
				validator.ControlToValidate = valueEditor.ID;
				validator.Display = ValidatorDisplay.None;
				validator.ValidationGroup = parentEditor.ParentFormView.ValidatorValidationGroup;
				validator.SetFocusOnError = true;
			}

			protected static void InitValidatorExtenderCommonProperties(ValidatorCalloutExtender extender, System.Web.UI.WebControls.BaseValidator validator)
			{
				extender.ID = validator.ID + calloutExtenderSuffix;
				extender.TargetControlID = validator.ID;
			}

			#endregion

			#region Child control creation

			private void AddInputControl()
			{
				Panel innerPanel = new Panel();
				innerPanel.CssClass = editorInnerPanelCssClass;
				this.Controls.Add(innerPanel);

				// A drop-down is used only when a value-range constraint exists and its
				// AreValuesDenied flag is false; otherwise the value processor creates the editor.
				var rangeConstraint = parentEditor.FindValueRangeConstraint();
				if (rangeConstraint != null && !rangeConstraint.AreValuesDenied)
				{
					valueEditor = CreateValueRangeControl(rangeConstraint);
					valueRangeControlWasCreated = true;
				}
				else
				{
					valueEditor = CreateValueProcessorControl();
				}

				// The ID depends only on the index, so posted data maps back to the same control
				// after the panels are rebuilt from client state.
				valueEditor.ID = "InCtrl" + index.ToString(CultureInfo.InvariantCulture);
				innerPanel.Controls.Add(valueEditor);

				valueEditor.Enabled = parentEditor.Editable;
				HtmlUtils.AddCssClass(valueEditor, SmartPropertyEditor.editorCssClass);
			}

			protected virtual WebControl CreateValueProcessorControl()
			{
				var valueEditor = (WebControl)parentEditor.ValueProcessor.EditorAdapter.CreateEditor(
					parentEditor.ParentFormView.ValueEditContext);

				if (parentEditor.configOptions != null)
				{
					parentEditor.ValueProcessor.EditorAdapter.Configure(valueEditor, parentEditor.configOptions);
				}

				return valueEditor;
			}

			/// <summary>
			/// Created only for editable, bound properties that are multivalued or Required. It
			/// starts enabled only when Required, and DataBindChildren enables it when there are
			/// several panels.
			/// </summary>
			private void AddRequiredValidator()
			{
				if (!parentEditor.Editable)
				{
					return;
				}

				if (parentEditor.PropertyInfo == null)
				{
					return;
				}

				if (!parentEditor.PropertyInfo.SchemaInfo.MultiValued && !parentEditor.Required)
				{
					return;
				}

				requiredValidator = new RequiredValidator();
				requiredValidator.ID = valueEditor.ID + requiredValidatorSuffix;
				requiredValidator.ErrorMessage = ClientSide.ClientStrings.UnspecifiedValue;
				requiredValidator.Enabled = parentEditor.Required;
				InitValidatorCommonProperties(requiredValidator);
				Controls.Add(requiredValidator);

				ValidatorCalloutExtender calloutExtender = new ValidatorCalloutExtender();
				InitValidatorExtenderCommonProperties(calloutExtender, requiredValidator);
				calloutExtender.ErrorDescription = global::Resources.Strings.UnspecifiedValueDescription;
				Controls.Add(calloutExtender);
			}

			private void AddRemoveLink()
			{
				removeLink = new HyperLink();
				removeLink.CssClass = SmartPropertyEditor.removeLinkCssClass + " link";
				removeLink.NavigateUrl = "javascript:{}";
				removeLink.Text = global::Resources.Strings.Remove;
				// Read-only editors render no remove link at all.
				removeLink.Visible = parentEditor.Editable;
				Controls.Add(removeLink);
			}

			private void AddClearPanel()
			{
				Panel clearPanel = new Panel();
				clearPanel.Style["clear"] = "left";
				Controls.Add(clearPanel);
			}

			#endregion

			#region Error descriptions

			/// <summary>
			/// A zero bound means that side is unconstrained. For example, min 0 and max 64 produce
			/// the "must not be greater than 64" message, and both nonzero produce the combined
			/// message. Callers pass at least one positive bound.
			/// </summary>
			private static string GetSchemaValueLengthErrorDescription(int minLength, int maxLength)
			{
				if (minLength == 0)
				{
					return string.Format(CultureInfo.CurrentCulture,
						global::Resources.Strings.ValueLengthMustNotGreaterThanTemplate,
						maxLength);
				}

				if (maxLength == 0)
				{
					return string.Format(CultureInfo.CurrentCulture,
						global::Resources.Strings.ValueLengthMustNotLessThanTemplate,
						minLength);
				}

				return string.Format(CultureInfo.CurrentCulture,
					global::Resources.Strings.ValueLengthMustNotLessGreaterThenTemplate,
					minLength, maxLength);
			}
			#endregion

			#region Private methods

			/// <summary>
			/// Built again on each call from the nearest service's schema, keyed by the parent
			/// editor's property name.
			/// </summary>
			private PropertyValueConverter CreateValueConverter()
			{
				var service = AdaxesServiceFactory.Instance.GetNearestService(HttpContextImpl.GetCurrent(Context));
				var syntaxDetector = new ServiceSchemaPropertySyntaxDetector((Daldalio.Adaxes.Directory.Schema.IServiceDirectorySchema)service.Schema);
				return PropertyValueConverter.GetConverter(ParentEditor.PropertyName, syntaxDetector);
			}

			#endregion
		}

		/// <summary>
		/// Sprite positions assigned to the pattern icon's IconIndex.
		/// </summary>
		public static class PropertyPatternIconIndex
		{
			public const int Normal = 0;
			public const int Circular = 1;
			public const int Disabled = 2;

			public const int Help = 3;
		}
	}
}
