/*
 * Base for user controls that render inside a div and act as ASP.NET AJAX script controls.
 * OnPreRender registers the control with the page's ScriptManager, which then asks for
 * GetScriptReferences and GetScriptDescriptors; Render writes the div and registers the
 * descriptors. Subclasses add client properties by ClientProperty attributes or
 * BuildScriptDescriptor, and can round-trip state in a hidden field: SaveClientState supplies its
 * value at prerender, LoadClientState receives it in OnInit on postback when EnabledClientState is
 * true.
 */
using System;
using System.Web.UI;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Security.Permissions;
using Daldalio.Adaxes.Utils;
using Resources;

namespace Daldalio.Adaxes.Web.UI.Core
{
	[RequiredScript(typeof(CommonScripts))]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class ScriptUserControlBase : UserControlBase, IScriptControl
	{
		private const string clientStateFieldIDSuffix = "_ClientState";
		private bool enabledClientState = false;
		private string clientStateFieldID;

		public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
		{
			// Hidden controls send no descriptors, so no client object is created for them.
			if(!Visible)
            {
                return null;
			}

			ScriptControlDescriptorBuilder builder =
				ScriptControlDescriptorBuilder.CreateScriptDescriptorBuilder(this);

			// The control's own check runs first; the builder then checks RequiredProperty
			// attributes.
			EnsureControlIsValid();

			ScriptControlDescriptor descriptor = builder.BuildScriptDescriptor();

			BuildScriptDescriptor(descriptor);

			return new ScriptDescriptor[] {descriptor};
		}

		public IEnumerable<ScriptReference> GetScriptReferences()
		{
			ScriptReferenceBuilder builder = new ScriptReferenceBuilder(this.GetType(), this.Page.ClientScript);

			return builder.BuildScriptReferences();
		}

		[DefaultValue("")]
		public string CssClass
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("CssClass", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("CssClass", value);
			}
		}

        /// <summary>
        /// Gets a collection of cascading style sheet (CSS) properties.
        /// </summary>
		public CssStyleCollection Style
		{
			get
			{
				return Attributes.CssStyle;
			}
		}

		protected string ClientStateFieldID
		{
			get
			{
				// Built once and cached; for ClientID "ctl00_Grid" the field is
				// "ctl00_Grid_ClientState".
				if(clientStateFieldID == null)
				{
					clientStateFieldID = ClientID + clientStateFieldIDSuffix;
				}

				return clientStateFieldID;
			}
		}

		/// <summary>
		/// Must already be true when OnInit runs, for example set in a constructor, or posted state
		/// is not read.
		/// </summary>
		protected bool EnabledClientState
		{
			get
			{
				return enabledClientState;
			}
			set
			{
				enabledClientState = value;
			}
		}

		private ScriptManager ScriptManager
		{
			get
			{
				ScriptManager scriptManager = ScriptManager.GetCurrent(Page);

				// A page without a ScriptManager fails at prerender and render with this error
				// instead of quietly losing client script.
				if(scriptManager == null)
				{
					string message = Strings.ErrorScriptManagerRequiredTemplate;
					message = ExceptionHelper.FormatMessage(message, typeof(ScriptManager).FullName);
					throw new InvalidOperationException(message);
				}

				return scriptManager;
			}
		}

		protected virtual void AddAttributesToRender(HtmlTextWriter writer)
		{
			if(ID != null)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
			}

			if(!string.IsNullOrEmpty(CssClass))
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            }
            
            // Style is the CssStyle of this same Attributes collection, so style settings are
            // written out here too.
            foreach (string key in Attributes.Keys)
            {
                writer.AddAttribute(key, Attributes[key]);
            }
		}

		protected virtual void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{}

		protected virtual void EnsureControlIsValid()
		{}

		protected virtual void LoadClientState(string source)
		{}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			if(EnabledClientState && Page.IsPostBack)
			{
				string source = null;
				// The posted form is checked before the query string.
				if(Context.Request.Form[ClientStateFieldID] != null)
				{
					source = Context.Request.Form[ClientStateFieldID];
				}
				else if(Context.Request.QueryString[ClientStateFieldID] != null)
				{
					source = Context.Request.QueryString[ClientStateFieldID];
				}

				if(!string.IsNullOrEmpty(source))
				{
					LoadClientState(source);
				}
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Gives the control an ID so ClientID, the div id and the hidden field name stay in
			// step.
			this.EnsureID();

			ScriptManager.RegisterScriptControl<ScriptUserControlBase>(this);

            if (EnabledClientState)
			{
				// The field's value comes from SaveClientState, null unless overridden.
				ScriptManager.RegisterHiddenField(this, ClientStateFieldID, SaveClientState());
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			RenderBeginTag(writer);
			RenderContent(writer);
			RenderEndTag(writer);

			// Skipped in design mode so the ScriptManager lookup, which throws without one, is not
			// reached.
			if(!DesignMode)
            {
				ScriptManager.RegisterScriptDescriptors(this);
            }
		}

		public virtual void RenderBeginTag(HtmlTextWriter writer)
		{
			if(writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			AddAttributesToRender(writer);

			writer.RenderBeginTag(HtmlTextWriterTag.Div);
		}

		public virtual void RenderEndTag(HtmlTextWriter writer)
		{
			if(writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			writer.RenderEndTag();
		}

		public virtual void RenderContent(HtmlTextWriter writer)
		{
			if(writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// Writes the user control's own markup and children inside the div.
			base.Render(writer);
		}

		protected virtual string SaveClientState()
		{
			return null;
		}
	}
}
