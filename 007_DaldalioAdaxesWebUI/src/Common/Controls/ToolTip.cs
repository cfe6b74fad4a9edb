using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

using Daldalio.Adaxes.Web.Utils;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents a ToolTip control.
	/// </summary>
	[PersistChildren(true)]
	[ParseChildren(false)]
	[ClientScriptComponentType("Daldalio.Adaxes.ToolTip")]
	[RequiredScript(typeof(CommonScripts))]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/ToolTip.js")]
	public class ToolTip : ScriptControlBase
	{
		#region Constants declaration

		/// <summary>
		/// The CSS class of this control.
		/// </summary>
		private const string cssClass = "toolTip";

		/// <summary>
		/// CSS class for the title label.
		/// </summary>
		private const string titleLabelCssClass = "toolTip-title";

		/// <summary>
		/// CSS class for the content panel.
		/// </summary>
		private const string contentPanelCssClass = "toolTip-content";
		#endregion

		#region Private fields

		/// <summary>
		/// The title label of the tool tip control.
		/// </summary>
		private Label titleLabel;

		/// <summary>
		/// The control that contains tool tip child controls.
		/// </summary>
		private Panel contentPanel;
		#endregion

		#region -- ScriptControlBase overrides --

		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls that use
		/// composition-based implementation to create any child controls they contain in preparation
		/// for posting back or rendering.
		/// </summary>
		protected override void CreateChildControls()
		{
			Panel titlePanel = new Panel();
			Controls.Add(titlePanel);
			
			// set style of tooltip title
			titlePanel.CssClass = titleLabelCssClass;

			// add a title label outside the ContentPanel
			titleLabel = new Label();
			// The title sits in its own panel outside ContentPanel, so setting Text, which clears
			// ContentPanel, keeps the title.
			titlePanel.Controls.Add(titleLabel);

			contentPanel = new Panel();
			// The content panel is added after the title panel, so the title renders above the
			// content.
			Controls.Add(contentPanel);

			// set style of tooltip content
			contentPanel.CssClass = contentPanelCssClass;
		}

		/// <summary>
		/// Raises the pre render event.
		/// </summary>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			
			// hide tool tip by default
			Style[HtmlTextWriterStyle.Visibility] = "hidden";
			Style[HtmlTextWriterStyle.Position] = "absolute";
			// Only the horizontal offset is applied as an inline style here; VerticalOffset
			// reaches the client only as a property.
			Style[HtmlTextWriterStyle.Left] = HorizontalOffset + "px";
		}

		/// <summary>
		/// When it is overridden in a class derived from <see cref="T:System.Web.UI.WebControls.WebControl"></see>, gets a value that corresponds to a <see cref="T:System.Web.UI.HtmlTextWriterTag"></see> value that represents the HTML element that the control renders in a page.
		/// </summary>
		/// <returns>One of the <see cref="T:System.Web.UI.HtmlTextWriterTag"></see> values.</returns>
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				// outer container is DIV element for rendering inner controls - Header and ContentContainer
				return HtmlTextWriterTag.Div;
			}
		}

		/// <summary>
		/// Builds string that represent css class attribute value.
		/// </summary>
		/// <param name="cssClassBuilder">The object builder for building the css class attribute value.</param>
		/// <exception cref="ArgumentNullException">Css class builder is null.</exception>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
				throw new ArgumentNullException("cssClassBuilder");

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}

		/// <summary>
		/// Build script descriptor (specify constructor parameters, properties and array-type properties) to be used for constructing client Sys.UI.Control derived class instance.
		/// </summary>
		/// <param name="descriptor">The script descriptor.</param>
		/// <exception cref="ArgumentNullException">descriptor is null</exception>
		/// <remarks>  
		/// Control script descriptor classes (ScriptComponentDescriptor (subclass of ScriptDescriptor), ScriptControlDescriptor, ScriptBehaviorDescriptor) allow composing client-side definition of a javascript constructor function with specific parameters and assignment of a JSON object to the instance property object.
		/// <para>
		/// ASP.NET control uses different script descriptor types:<br/>
		/// 1) ScriptComponentDescriptor - for controls that derive from ExtenderControl, register components that should be created on client
		/// in constructor for the script;<br/>
		/// 2) ScriptControlDescriptor - for controls that derive from ScriptControl, register necessary references to components that should be
		/// delivered to client in constructor;<br/>
		/// 3) ScriptBehaviorDescriptor - for controls that derive from ExtenderControlBase.<br/>
		/// Script descriptor defines the scriptable properties list and specifies the constructor parameters of client control. Each property will be serialized into JSON format when writing out the script. The key is just the plain property name (without the id suffix which the underlying extender does).
		/// </para>
		/// 
		/// For more information, see http://msdn2.microsoft.com/en-us/library/system.web.ui.scriptcontroldescriptor(VS.80).aspx, http://msdn2.microsoft.com/en-us/library/system.web.ui.scriptcomponentdescriptor(VS.80).aspx, http://msdn2.microsoft.com/en-us/library/system.web.ui.scriptbehaviordescriptor(VS.80).aspx 
		/// </remarks>
		/// <seealso cref="ScriptComponentDescriptor"/>
		/// <seealso cref="ScriptControlDescriptor"/>
		/// <seealso cref="ScriptBehaviorDescriptor"/>
		/// <seealso cref="ScriptDescriptor"/>
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");

			base.BuildScriptDescriptor(descriptor);

			// if Enable==false then tootip on client initially will be disabled
			if (!Enabled)
				descriptor.AddProperty("enabled", false);
		}

		/// <summary>
		/// Gets a value indicating whether the client-side control injection is enabled in the
		/// derived controls.
		/// </summary>
		/// <returns>true.</returns>
		/// <remarks>This control has it's own client scripting like any another control, 
		/// so we have to enable the client-side control injection.</remarks>
		protected override bool IsClientSideInjectionEnabled
		{
			get { return true; }
		}
		#endregion

		#region -- Public properties --
		
		/// <summary>
		/// Gets or sets the target control ID to which this tool tip is bound.
		/// </summary>
		/// <value>The target control ID.</value>
		[RequiredProperty, ElementReference, IDReferenceProperty, ClientProperty,
		 ClientPropertyName("targetElement")]
		public string TargetControlID
		{
			// The ID is marked as required and sent to the client as the targetElement reference.
			get { return ViewStateAccessor.GetValue<string>("TargetControlID", string.Empty); }
			set { ViewStateAccessor.SetValue("TargetControlID", value); }
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		[DefaultValue("")]
		[Localizable(true)]
		public string Title
		{
			// Reading Title creates the child controls through TitleLabel.
			get { return TitleLabel.Text; }
			set { TitleLabel.Text = value; }
		}

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		[DefaultValue("")]
		[Localizable(true)]
		public string Text
		{
			get
			{
				// Text is read only when the panel holds exactly one child. Markup content or
				// several children give an empty string.
				if (ContentPanel.Controls.Count != 1)
					return string.Empty;

				// A single child that is not a literal also gives an empty string.
				LiteralControl view = ContentPanel.Controls[0] as LiteralControl;
				return view == null ? string.Empty : view.Text;
			}
			set
			{
				// Setting Text replaces any inline child controls in the content panel.
				ContentPanel.Controls.Clear();
				ContentPanel.Controls.Add(new LiteralControl(value));
			}
		}

		/// <summary>
		/// Gets or sets the value of horizontal offset added to calculated
		/// position of tool tip element when displayed on client.
		/// </summary>
		/// <value>The value of horizontal offset in pixels.</value>
		[ClientProperty, DefaultValue(0), ClientPropertyName("horizontalOffset")]
		public int HorizontalOffset
		{
			get { return ViewStateAccessor.GetValue<int>("HorizontalOffset", 0); }
			set { ViewStateAccessor.SetValue<int>("HorizontalOffset", value); }
		}
		
		/// <summary>
		/// Gets or sets the value of vertical offset added to calculated
		/// position of tool tip element when displayed on client.
		/// </summary>
		/// <value>The value of vertical offset in pixels.</value>
		[ClientProperty, DefaultValue(0), ClientPropertyName("verticalOffset")]
		public int VerticalOffset
		{
			get { return ViewStateAccessor.GetValue<int>("VerticalOffset", 0); }
			set { ViewStateAccessor.SetValue<int>("VerticalOffset", value); }
		}

		/// <summary>
		/// Sets whether the hide if click should be done if click is on the tooltip
		/// </summary>
		/// <value><b>True</b> if hide if click should be done if click is on the tooltip
		/// otherwise <b>False</b>.</value>
		[ClientProperty, DefaultValue(true), ClientPropertyName("hideIfClickOnMe")]
		public bool HideIfClickOnMe
		{
			// Defaults to true, so a click on the tooltip hides it unless this is turned off.
			get { return ViewStateAccessor.GetValue<bool>("HideIfClickOnMe", true); }
			set { ViewStateAccessor.SetValue<bool>("HideIfClickOnMe", value); }
		}

		/// <summary>
		/// Gets the title label.
		/// </summary>
		/// <value>The title label.</value>
		/// <remarks>In-line child controls are allowed only within the ContentPanel.
		/// Thus, we define the title as a separate label control that is managed by the tooltip control itself.</remarks>
		protected Label TitleLabel
		{
			get
			{
				EnsureChildControls();
				return titleLabel;
			}
		}

		/// <summary>
		/// Gets the control that contains tool tip child controls.
		/// </summary>
		/// <value>The tooltip content control.</value>
		protected Panel ContentPanel
		{
			get
			{
				EnsureChildControls();
				return contentPanel;
			}
		}
		#endregion
	}
}
