/*
 * Base for user controls that render as a div and register with the page's ASP.NET AJAX
 * ScriptManager for client script. During PreRender the control registers itself and, if client
 * state is enabled, a hidden field holding SaveClientState's output. On postback, OnInit reads
 * that field back and passes it to LoadClientState. Render wraps the control's content in a div
 * carrying its id, merged CSS class and attributes, then registers script descriptors. Derived
 * classes plug in through the empty virtual hooks.
 */
using System;
using System.Security.Permissions;
using System.Text;
using System.Collections.Generic;

using System.ComponentModel;

using System.Web;
using System.Web.UI;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Pages;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
    [RequiredScript(typeof(CommonScripts))]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ScriptUserControlBase : UserControlBase, IScriptControl
    {
        #region Fields

        /// <summary>
        /// Appended to ClientID to name the hidden field, e.g. ClientID "ctl00_Grid" gives
        /// "ctl00_Grid_ClientState".
        /// </summary>
        private const string clientStateFieldIDSuffix = "_ClientState";

        /// <summary>
        /// Off by default; derived classes turn it on to get the hidden-field round trip.
        /// </summary>
        private bool enabledClientState;
        private string clientStateFieldID;

        #endregion

        #region IScriptControl Members

        /// <summary>
        /// An invisible control contributes no descriptors. EnsureControlIsValid runs before the
        /// descriptor is built, and BuildScriptDescriptor then lets subclasses add their own
        /// properties.
        /// </summary>
        public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            if (this.Visible == false)
            {
                return null;
            }
            
            ScriptControlDescriptorBuilder builder = ScriptControlDescriptorBuilder.CreateScriptDescriptorBuilder(this);

            this.EnsureControlIsValid();
            ScriptControlDescriptor descriptor = builder.BuildScriptDescriptor();
            this.BuildScriptDescriptor(descriptor);

            return new ScriptDescriptor[] { descriptor };
        }

        /// <summary>
        /// References come from the concrete type through GetType(), so they reflect the derived
        /// control.
        /// </summary>
        public IEnumerable<ScriptReference> GetScriptReferences()
        {
            ScriptReferenceBuilder builder = new ScriptReferenceBuilder(this.GetType(), this.Page.ClientScript);

            return builder.BuildScriptReferences();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Kept in view state, so it survives postbacks; the default is an empty string.
        /// </summary>
        [DefaultValue("")]
        public string CssClass
        {
            get { return this.ViewStateAccessor.GetValue<string>("CssClass", string.Empty); }
            set { this.ViewStateAccessor.SetValue<string>("CssClass", value); }
        }

        /// <summary>
        /// Edits the style entry of the same Attributes collection that AddAttributesToRender
        /// writes out.
        /// </summary>
        public CssStyleCollection Style
        {
            get { return this.Attributes.CssStyle; }
        }

        /// <summary>
        /// Computed once, on first access; the same name is used to register the hidden field and
        /// to read it back.
        /// </summary>
        protected string ClientStateFieldID
        {
            get
            {
                if (this.clientStateFieldID == null)
                    this.clientStateFieldID = this.ClientID + clientStateFieldIDSuffix;

                return this.clientStateFieldID;
            }
        }

        protected bool EnabledClientState
        {
            get { return this.enabledClientState; }
            set { this.enabledClientState = value; }
        }

        #endregion

        #region OnXXX and render methods

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Client state is read only on postback, when the hidden field written during the
            // previous PreRender can be present.
            if (this.EnabledClientState && this.Page.IsPostBack)
            {
                string state = null;
                
                // The posted form takes precedence; the query string is checked only when the form
                // lacks the field.
                if (this.Context.Request.Form[this.ClientStateFieldID] != null)
                {
                    state = this.Context.Request.Form[this.ClientStateFieldID];
                }
                else if (this.Context.Request.QueryString[this.ClientStateFieldID] != null)
                {
                    state = this.Context.Request.QueryString[this.ClientStateFieldID];
                }

                // A missing or empty value skips LoadClientState, so subclasses never receive an
                // empty string.
                if (!string.IsNullOrEmpty(state))
                {
                    this.LoadClientState(state);
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // A fixed ID keeps ClientID, and therefore the hidden field name and descriptor
            // element id, stable before registration.
            this.EnsureID();
            // Throws via the ScriptManager property when the page has no ScriptManager.
            ScriptManager.RegisterScriptControl<ScriptUserControlBase>(this);

            if (this.EnabledClientState)
            {
                // The value saved here is what OnInit reads back on the next postback.
                System.Web.UI.ScriptManager.RegisterHiddenField(this, this.ClientStateFieldID, this.SaveClientState());
            }
        }
        
        /// <summary>
        /// The div's opening tag, with its attributes, must be written before the content and
        /// closed after it; descriptors are registered only after rendering.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            // Build CSS class
            StringBuilder cssClassBuilder = new StringBuilder();
            cssClassBuilder.Append(this.CssClass);
            this.BuildCssClass(cssClassBuilder);
            // The merged class is written back so that AddAttributesToRender, called from
            // RenderBeginTag, emits it.
            this.CssClass = cssClassBuilder.ToString();

            this.RenderBeginTag(writer);
            this.RenderContent(writer);
            this.RenderEndTag(writer);

            // The designer has no ScriptManager runtime, so descriptor registration is skipped
            // there.
            if (!this.DesignMode)
            {
                ScriptManager.RegisterScriptDescriptors(this);
            }
        }
        #endregion

        #region Operations

        /// <summary>
        /// Used by PreRender and Render; a page without a ScriptManager gets an
        /// InvalidOperationException with a formatted message.
        /// </summary>
        private ScriptManager ScriptManager
        {
            get
            {
                ScriptManager scriptManager = ScriptManager.GetCurrent(this.Page);

                if (scriptManager == null)
                {
                    string message = ExceptionHelper.FormatMessage(global::Resources.Strings.ErrorScriptManagerRequiredTemplate, typeof(ScriptManager).FullName);
                    throw new InvalidOperationException(message);
                }

                return scriptManager;
            }
        }

        /// <summary>
        /// The id attribute is written only when an ID is set, and the class only when non-empty;
        /// every custom attribute, including style, is copied.
        /// </summary>
        protected virtual void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");

            if (this.ID != null)
                writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);

            if (!string.IsNullOrEmpty(this.CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);

            foreach (string key in this.Attributes.Keys)
            {
                writer.AddAttribute(key, this.Attributes[key]);
            }
        }

        /// <summary>
        /// Subclasses append extra class names to the builder, which already holds CssClass.
        /// </summary>
        protected virtual void BuildCssClass(StringBuilder cssClassBuilder)
        {}

        protected virtual void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {}

        /// <summary>
        /// Runs before the descriptor is built, so a subclass can throw here to stop rendering of
        /// invalid setup.
        /// </summary>
        protected virtual void EnsureControlIsValid()
        {}

        /// <summary>
        /// Receives the non-empty hidden-field value captured in OnInit.
        /// </summary>
        protected virtual void LoadClientState(string source)
        {}

        protected virtual void RenderBeginTag(HtmlTextWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");

            this.AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
        }

        protected virtual void RenderEndTag(HtmlTextWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");

            writer.RenderEndTag();
        }

        protected virtual void RenderContent(HtmlTextWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");

            // Renders the user control's own markup and children inside the div.
            base.Render(writer);
        }

        /// <summary>
        /// Null by default; the returned string becomes the hidden field's value.
        /// </summary>
        protected virtual string SaveClientState()
        {
            return null;
        }
        #endregion
    }
}
