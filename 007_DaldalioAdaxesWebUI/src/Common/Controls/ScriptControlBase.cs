/*
 * Base for script-backed server controls. It emits a client component descriptor and script
 * references only while the control is enabled and visible, builds the rendered CSS class from
 * subclass hooks, and can round-trip client state through a hidden field. When EnabledClientState
 * is set before OnInit, InitControl reads the posted field on postback and passes it to
 * LoadClientState. At the page's PreRenderComplete, the value from SaveClientState is registered
 * as a hidden field. OnPreRender requires a ScriptManager on the page.
 */
using System.Collections.Generic;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[RequiredScript(typeof(CommonScripts))]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class ScriptControlBase : ScriptControl, IWebControl
	{
		private const string clientStateFieldIDSuffix = "_ClientState";

		private bool enabledClientState = false;
		private string clientStateFieldID;

		private ViewStateAccessor viewStateAccessor;
		#region IControl properties
		IHttpContext IControl.Context
		{
			get => Web.Common.HttpContextImpl.GetCurrent(Context);
		}

		IPage IControl.Page
		{
			get => (IPage)Page;
		}

		bool IControl.Visible
		{
			get => Visible;
			set => Visible = value;
		}
		#endregion IControl properties

		#region IWebControl properties
		bool IWebControl.Enabled
		{
			get => Enabled;
			set => Enabled = value;
		}
		#endregion IWebControl properties

		protected override void OnInit(System.EventArgs e) {
			base.OnInit(e);

			InitControl();
		}

		protected override void OnPreRender(System.EventArgs e) {
			base.OnPreRender(e);

			// EnsureID gives a control without an ID a generated one before script registration
			// uses its client id. A page without a ScriptManager throws here.
			EnsureID();
			EnsureScriptManager();
		}

		protected override void Render(HtmlTextWriter writer) {
			// CssClass is replaced by itself plus whatever BuildCssClass appends, so subclasses
			// add their classes only at render time.
			StringBuilder cssClassBuilder = new StringBuilder();
			cssClassBuilder.Append(CssClass);
			BuildCssClass(cssClassBuilder);
			CssClass = cssClassBuilder.ToString();

			base.Render(writer);
		}

		protected override IEnumerable<ScriptDescriptor> GetScriptDescriptors() {
			// Disabled or hidden controls register no client component, and
			// IsClientSideInjectionEnabled defaults to Enabled.
			if (!IsClientSideInjectionEnabled || !Visible) {
				return null;
			}

			ScriptControlDescriptorBuilder scriptDescriptorBuilder = ScriptControlDescriptorBuilder.CreateScriptDescriptorBuilder(this);
			// A subclass validation failure in EnsureControlIsValid throws before any descriptor
			// is built. Subclasses then add their properties in BuildScriptDescriptor.
			EnsureControlIsValid();

			ScriptControlDescriptor scriptDescriptor = scriptDescriptorBuilder.BuildScriptDescriptor();
			BuildScriptDescriptor(scriptDescriptor);

			return new ScriptDescriptor[] { scriptDescriptor };
		}

		protected override IEnumerable<ScriptReference> GetScriptReferences() {
			if (IsClientSideInjectionEnabled && Visible)
			{
				ScriptReferenceBuilder scriptReferenceBuilder = new ScriptReferenceBuilder(GetType(), Page.ClientScript);
				return scriptReferenceBuilder.BuildScriptReferences();
			}
			else { return null; }
		}

		protected string ClientStateFieldID
		{
			get
			{
				// The field id is built lazily from ClientID and cached. For example, client id
				// 'grid1' gives 'grid1_ClientState'. Because of the cache, a client id change
				// after the first use is not reflected.
				if (clientStateFieldID == null)
				{
					clientStateFieldID = ClientID + clientStateFieldIDSuffix;
				}
				return clientStateFieldID;
			}
		}

		protected bool EnabledClientState
		{
			get => enabledClientState;
			set => enabledClientState = value;
		}

		protected virtual bool IsClientSideInjectionEnabled
		{
			get => Enabled;
		}

		protected ViewStateAccessor ViewStateAccessor
		{
			get
			{
				if (viewStateAccessor == null)
				{
					viewStateAccessor = new ViewStateAccessor(ViewState);
				}
				return viewStateAccessor;
			}
		}

		protected virtual void BuildScriptDescriptor(ScriptControlDescriptor descriptor) {
		}

		protected virtual void BuildCssClass(StringBuilder cssClassBuilder) {
		}

		protected virtual void EnsureControlIsValid() {
		}

		protected void EnsureScriptManager() {
			if (ScriptManager.GetCurrent(Page) == null) {
				string errorMessageTemplate = global::Resources.Strings.ErrorScriptManagerRequiredTemplate;
				string errorMessage = ExceptionHelper.FormatMessage(errorMessageTemplate, typeof(ScriptManager).FullName);
				throw new System.InvalidOperationException(errorMessage);
			}
		}

		protected virtual void InitControl() {
			// This runs only if EnabledClientState is already true at OnInit, so a subclass must
			// set it earlier, for example in its constructor.
			if (EnabledClientState)
			{
				if (Page.IsPostBack)
				{
					string clientState = null;

					// A form value wins over the query string. An absent or empty value skips
					// LoadClientState and leaves the defaults in place.
					if (Context.Request.Form[ClientStateFieldID] != null)
					{
						clientState = Context.Request.Form[ClientStateFieldID];
					}
					else if (Context.Request.QueryString[ClientStateFieldID] != null)
					{
						clientState = Context.Request.QueryString[ClientStateFieldID];
					}

					if (!string.IsNullOrEmpty(clientState))
					{
						LoadClientState(clientState);
					}
				}

				// Saving waits for PreRenderComplete, so state changed by any PreRender handler is
				// captured.
				Page.PreRenderComplete += new System.EventHandler(Page_PreRenderComplete);
			}
		}

		protected virtual void LoadClientState(string source) {
		}

		protected virtual string SaveClientState() {
			return null;
		}

		private void Page_PreRenderComplete(object sender, System.EventArgs e) {
			if (EnabledClientState)
			{
				string rawClientState = SaveClientState();
				// A hidden control with nothing to save registers no field. A visible one always
				// registers a field, even when its state is null.
				if (Visible || !string.IsNullOrEmpty(rawClientState))
				{
					ScriptManager.RegisterHiddenField(Page, ClientStateFieldID, SaveClientState());
				}
			}
		}

		#region IControl methods
		string IControl.ResolveUrl(string relativeUrl) {
			return ResolveUrl(relativeUrl);
		}
		#endregion IControl methods

		#region IControl events
		event System.EventHandler IControl.Init
		{
			add => Init += value;
			remove => Init -= value;
		}

		event System.EventHandler IControl.Load
		{
			add => Load += value;
			remove => Load -= value;
		}

		event System.EventHandler IControl.PreRender
		{
			add => PreRender += value;
			remove => PreRender -= value;
		}
		#endregion IControl events
	}
}
