/*
 * Textarea-based rich text field whose client component script loads after the bundled CKEditor
 * script. LoadPostData turns the posted textarea value into Value, and rendering writes Value,
 * HTML-encoded, as the textarea's content. Control state keeps Value across postbacks while the
 * control is hidden.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// ValidationProperty lets ASP.NET validators read the Value property.
	/// </summary>
	[ValidationProperty("Value")]
	[ClientScriptComponentType("Daldalio.Adaxes.RichTextEditor")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Externals/ckeditor/ckeditor.js", LoadOrder = 0)]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/RichTextEditor.js", LoadOrder = 1)]
	public class RichTextEditor: ScriptControlBase, IPostBackDataHandler
	{
		private const string DefaultCssClass = "richTextEditor";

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

			// A key absent from the collection yields null, which is stored as Value. The method
			// returns true on every call, and RaisePostDataChangedEvent does nothing in response.
			Value = postCollection[postDataKey];
			return true;
		}
		public void RaisePostDataChangedEvent() {}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Textarea; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Requiring control state makes SaveControlState and LoadControlState run even when
			// view state is turned off.
			Page.RegisterRequiresControlState(this);
		}

		protected override void LoadControlState(object savedState)
		{
			if (savedState != null)
			{
				Value = (string)savedState;
			}
		}

		/// <summary>
		/// A hidden control renders no textarea and so posts no value. Saving Value only in that
		/// case keeps it across the postback, while a visible control relies on the posted data and
		/// saves null.
		/// </summary>
		protected override object SaveControlState()
		{
			return Visible ? null : Value;
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			base.AddAttributesToRender(writer);

			// Disabled is added only when the control's own Enabled is true but IsEnabled is
			// false, that is, when an ancestor disables it.
			if (!IsEnabled && Enabled)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
			}

			// Name is set to UniqueID so the browser posts the textarea under the key ASP.NET
			// passes to LoadPostData.
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// Encoding keeps markup in Value as text content of the textarea; for example,
			// "</textarea>" is written as "&lt;/textarea&gt;", and the browser decodes it back
			// into the field value.
			HttpUtility.HtmlEncode(Value, writer);
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
		}

		protected override bool IsClientSideInjectionEnabled
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Stored in view state under "Value", with string.Empty passed as the fallback when
		/// nothing is stored.
		/// </summary>
		public string Value
		{
			get
			{
				return ViewStateAccessor.GetValue("Value", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("Value", value);
			}
		}

        /// <summary>
        /// Exposed to the client component as editorWidth, with 0 as the fallback when unset;
        /// EditorHeight below works the same way under editorHeight.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("editorWidth")]
        public int EditorWidth
        {
            get
            {
                return ViewStateAccessor.GetValue("editorWidth", 0);
            }
            set
            {
                ViewStateAccessor.SetValue("editorWidth", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("editorHeight")]
        public int EditorHeight
        {
            get
            {
                return ViewStateAccessor.GetValue("editorHeight", 0);
            }
            set
            {
                ViewStateAccessor.SetValue("editorHeight", value);
            }
        }
	}
}
