using System;
using System.Collections.Specialized;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	///	This is a combo box control.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.ComboBox")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/ComboBox.js")]
	[RequiredScript(typeof(CommonScripts))]
	[ValidationProperty("Value")]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class ComboBox : ScriptControlBase, IPostBackDataHandler, IComboBox
	{
		#region Constants declaration

		/// <summary>
		/// The default css class.
		/// </summary>
		private const string defaultCssClass = "comboBox";

		/// <summary>
		/// The css class for a panel that contains a combo box text box.
		/// </summary>
		private const string textBoxPanelCssClass = "comboBox-textBoxPnl";

		/// <summary>
		/// The css class for a combo box text box.
		/// </summary>
		private const string textBoxCssClass = "comboBox-textBox";

		/// <summary>
		/// The css class for a link that is used for showing the items selection window.
		/// </summary>
		private const string linkCssClass = "comboBox-link";
		#endregion

		#region IComboBox: Explicit implementation of methods and properties
		
		/// <summary>
		/// Meaning whether the value can be edited or not.
		/// </summary>
		/// <value>If the value can be edited, then the property value will be true,
		/// otherwise false.</value>
		bool IComboBox.Editable
		{
			get { return Editable; }
			set { Editable = value; }
		}

		/// <summary>
		/// Value of the control.
		/// </summary>
		/// <value>Value of the control.</value>
		string IComboBox.Value
		{
			get { return Value; }
			set { Value = value; }
		}
		#endregion

		#region -- IPostBackDataHandler implementation --

		#region -- Event post back handling to update the property state --

		/// <summary>
		/// Processes post back data for an ASP.NET server control.
		///	See interface <see cref="System.Web.UI.IPostBackDataHandler.LoadPostData"/>.
		/// </summary>
		/// <param name="postDataKey">The key identifier for the control.</param>
		/// <param name="postCollection">The collection of all incoming name values.</param>
		/// <returns>
		/// Returns <b>true</b> if the <see cref="ComboBox"/> object state
		/// should be updated and the PostDataChanged event should be raised; otherwise, <b>false</b>.
		/// </returns>
		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			// A missing key or collection counts as no change.
			if (String.IsNullOrEmpty(postDataKey))
				return false;

			// Check the collection
			if (postCollection == null)
				return false;

			// Get attribute value
			string postedValue = postCollection.Get(postDataKey);
			// A value that was not posted keeps the stored Value, since a missing field is not an
			// empty edit.
			if (postedValue != null)
			{
				if (Value != postedValue)
				{
					Value = postedValue;
					// The change is applied here; RaisePostDataChangedEvent is empty, so no server
					// event follows.
					return true; // raise a value changed event
				}
			}
			
			//if value is not posted or it isn't have been changed
			return false;
		}

		/// <summary>
		/// Signals the control to raise a change event in response to client-side state changes between postbacks.
		/// The values of the control's attributes are put to viewstate in case of their changes.
		/// </summary>
		/// <remarks>The control renders TextBox + itself performs value change functionality.</remarks>
		public void RaisePostDataChangedEvent()
		{
		}

		/// <summary>
		/// When it is overridden in a derived class, gets the HtmlTextWriterTag value that corresponds to this Web server control. This property is used primarily by control developers.
		/// </summary>
		/// <returns>One of the <see cref="T:System.Web.UI.HtmlTextWriterTag"></see> enumeration values.</returns>
		/// <remarks>For more information, see http://msdn2.microsoft.com/en-us/library/system.web.ui.webcontrols.webcontrol.tagkey(VS.80).aspx.</remarks>
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				// outer container is DIV element for rendering inner controls - TextBox and AttachedLink
				return HtmlTextWriterTag.Div;
			}
		}
		
		/// <summary>
		/// Renders the contents of the control to the provided writer.
		/// This method is primarily used by control developers.
		/// </summary>
		/// <param name="writer">An <see cref="T:System.Web.UI.HtmlTextWriter"></see> object that represents the output stream to render HTML content on the client.</param>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			writer.AddAttribute(HtmlTextWriterAttribute.Class, textBoxPanelCssClass);
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			// render TextBox inside
			writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
			writer.AddAttribute(HtmlTextWriterAttribute.Class, textBoxCssClass);
			// The input's name is UniqueID, which is the postDataKey that LoadPostData reads the
			// value back under.
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			// if not Editable we need readonly attribute
			if (!Editable)
				writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "ReadOnly");
			// The stored value is rendered, so a postback sends it back unchanged.
			writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);
			writer.RenderBeginTag(HtmlTextWriterTag.Input);
			writer.RenderEndTag(); // TextBox

			writer.RenderEndTag(); // Div

			// render Link to invoke popup
			writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:{}");
			writer.AddAttribute(HtmlTextWriterAttribute.Class, linkCssClass);
									
			// exclude the link from the tab order
			writer.AddAttribute(HtmlTextWriterAttribute.Tabindex, "-1");
			writer.AddAttribute(HtmlTextWriterAttribute.Title, global::Resources.Strings.ShowItems);
			writer.RenderBeginTag(HtmlTextWriterTag.A);

			// IE CSS limitation: the link needs some content to display its background image
			writer.Write("&nbsp;");

			writer.RenderEndTag(); // A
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
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}
		#endregion

		#endregion

		#region -- Public properties --
		
		/// <summary>
		/// Meaning whether the value can be edited or not.
		/// </summary>
		/// <value>If the value can be edited, then the property value will be true,
		/// otherwise false.</value>
		public bool Editable
		{
			get { return ViewStateAccessor.GetValue<bool>("Editable", true); }
			set { ViewStateAccessor.SetValue<bool>("Editable", value); }
		}

		/// <summary>
		/// Gets or sets the value of the control.
		/// </summary>
		/// <value>The value entered in this control.</value>
		public string Value
		{
			// Values live in view state and default to an empty string, so comparing them with
			// posted values works across postbacks.
			get { return ViewStateAccessor.GetValue<string>("Value", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("Value", value); }
		}
		#endregion
	}
}
