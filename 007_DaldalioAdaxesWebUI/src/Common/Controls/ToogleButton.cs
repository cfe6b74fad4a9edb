/*
 * Renders a clickable anchor whose checked state travels between the server and the browser as
 * serialized client state, and whose look depends on that state through CSS classes. On the server
 * Checked is a plain field: SaveClientState writes it out and LoadClientState restores it on
 * postback. BuildScriptDescriptor gives the client script a postback reference, and a postback to
 * this control runs RaisePostBackEvent, which raises CheckedChanged.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// A client-side script-enabled control like the ToogleButton.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.ToogleButton")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/ToogleButton.js")]
	public class ToogleButton : ScriptControlBase, IPostBackEventHandler
	{
		#region Defaults
		private const string defaultCssClass = "toogleBtn";
		#endregion

		#region Fields

		/// <summary>
		/// A static key under which the CheckedChanged handlers are stored in the control's Events
		/// list.
		/// </summary>
		private static readonly object checkedChangedKey = new object();

		private bool _checked;

		#endregion

		#region Events

		public event EventHandler CheckedChanged
		{
			add
			{
				this.Events.AddHandler(checkedChangedKey, value);
			}
			remove
			{
				this.Events.RemoveHandler(checkedChangedKey, value);
			}
		}

		#endregion

		public ToogleButton()
		{
			// Checked is not in view state, so this client state round trip is the only thing that
			// carries it from one request to the next.
			this.EnabledClientState = true;
		}

		#region IPostBackEventHandler Members

		public void RaisePostBackEvent(string eventArgument)
		{
			// The argument is ignored; any postback aimed at this control is reported as a change
			// of the checked state.
			this.OnCheckedChanged(EventArgs.Empty);
		}

		#endregion

		#region Render

		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.A;
			}
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (writer == null) throw new ArgumentNullException("writer");

			base.AddAttributesToRender(writer);

			// The href runs an empty script block, so following the link does nothing by itself.
			writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:{}");
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (writer == null) throw new ArgumentNullException("writer");

			// Render a non-breaking space to guarantee minimum height.
			writer.Write("&nbsp;");
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null) throw new ArgumentNullException("descriptor");

			base.BuildScriptDescriptor(descriptor);
			if (this.Page != null)
			{
				// Gives the client a script string that posts back to this control with a null
				// argument; it is skipped when the control is not on a page.
				descriptor.AddProperty("postBackEventReference", this.Page.ClientScript.GetPostBackEventReference(this, null));
			}
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null) throw new ArgumentNullException("cssClassBuilder");

			base.BuildCssClass(cssClassBuilder);

			HtmlUtils.AddCssClass(cssClassBuilder, "inline-block");
			HtmlUtils.AddCssClass(cssClassBuilder, "button");

			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
			// At most one state class is added, and only if it is non-empty; for example, Checked
			// with CheckedCssClass "on" adds "on" after toogleBtn.
			if (this.Checked)
			{
				if (!String.IsNullOrEmpty(this.CheckedCssClass))
				{
					HtmlUtils.AddCssClass(cssClassBuilder, this.CheckedCssClass);
				}
			}
			else
			{
				if (!String.IsNullOrEmpty(this.UncheckedCssClass))
				{
					HtmlUtils.AddCssClass(cssClassBuilder, this.UncheckedCssClass);
				}
			}
		}
		
		#endregion

		#region ClientState overrides

		protected override void LoadClientState(string source)
		{
			try
			{
				// Any exception here, such as from a malformed string, leaves Checked at its
				// current value.
				this.Checked = JavaScriptUtils.Deserialize<Boolean>(source);
			}
			catch (Exception)
			{
				// Just ignore if there's a problem, or if it's empty.
			}
		}

		protected override string SaveClientState()
		{
			return JavaScriptUtils.Serialize(this.Checked);
		}

		#endregion
		
		#region Properties

		[ClientPropertyName("autoPostBack")]
		[DefaultValue(false)]
		[ClientProperty]
		public bool AutoPostBack
		{
			// Stored in view state with a default of false and sent to the client as autoPostBack.
			get { return this.ViewStateAccessor.GetValue("AutoPostBack", false); }
			set { this.ViewStateAccessor.SetValue("AutoPostBack", value); }
		}

		public Boolean Checked
		{
			get { return _checked; }
			set { _checked = value; }
		}

		[ClientProperty]
		[ClientPropertyName("checkedCssClass")]
		[DefaultValue("")]
		public String CheckedCssClass
		{
			get { return this.ViewStateAccessor.GetValue("CheckedCssClass", String.Empty); }
			set { this.ViewStateAccessor.SetValue("CheckedCssClass", value); }
		}

		[ClientProperty]
		[ClientPropertyName("uncheckedCssClass")]
		[DefaultValue("")]
		public String UncheckedCssClass
		{
			get { return this.ViewStateAccessor.GetValue("UncheckedCssClass", String.Empty); }
			set { this.ViewStateAccessor.SetValue("UncheckedCssClass", value); }
		}
		
		protected virtual void OnCheckedChanged(EventArgs args)
		{
			// Nothing is raised when no handler has been registered.
			EventHandler handler = this.Events[checkedChangedKey] as EventHandler;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		#endregion
	}
}
