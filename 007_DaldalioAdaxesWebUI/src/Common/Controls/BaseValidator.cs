/*
 * Base class for validators whose checking runs in a client-side script. At pre-render it requires
 * a ScriptManager on the page and, for uplevel browsers, loads ~/ClientSide/Validators.js. At
 * render it writes only the id, the CSS class and a JSON expando named validatorinitparams, built
 * by AddClientScriptParameters. Derived classes name the client function through
 * ClientScriptValidationFunction and may add to the parameter dictionary. The explicit IControl
 * members forward to the ASP.NET control's own context, page, URL resolution and lifecycle events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Provides base properties and methods for validation controls.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public abstract class BaseValidator : System.Web.UI.WebControls.BaseValidator, IBaseValidator
    {
        /// <summary>
        /// OnPreRender appends this class to CssClass, so every rendered validator carries it
        /// alongside any class set in markup.
        /// </summary>
        private const string defaultCssClass = "validator";

        ////////////////////////////////////////////////////////////////////////////////
        // Fields

        private ViewStateAccessor viewStateAccessor;

        ////////////////////////////////////////////////////////////////////////////////
        // Properties

        protected abstract string ClientScriptValidationFunction { get; }

        /// <summary>
        /// Wraps the ASP.NET context from Control.Context for callers that work through the
        /// IControl abstraction.
        /// </summary>
        IHttpContext IControl.Context
        {
            get { return HttpContextImpl.GetCurrent(Context); }
        }

        IPage IControl.Page
        {
            // The cast throws InvalidCastException when the hosting page does not implement IPage.
            get { return (IPage)Page; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to perform validation on
        /// client side event, or only when the control passed for validation is
        /// triggers postback event.
        /// </summary>
        /// <remarks>
        /// 	<para><b>true</b> - to perform validation only on postback,</para>
        /// 	<para><b>false</b> - (default) to perform validation immediatly on client-side.</para>
        /// </remarks>
        /// <value>
        /// <b>true</b> if validation should performed on client-side event
        /// without postback, otherwise <b>false</b>.
        /// </value>
        [DefaultValue(false)]
        public bool PerformValidationOnlyOnSubmit
        {
            // Returns false when nothing has been stored, which matches the DefaultValue
            // attribute; when true, AddClientScriptParameters passes performvalidationonlyonsubmit
            // to the client.
            get { return ViewStateAccessor.GetValue<bool>("PerformValidationOnlyOnSubmit", false); }
            set { ViewStateAccessor.SetValue("PerformValidationOnlyOnSubmit", value); }
        }

        protected ViewStateAccessor ViewStateAccessor
        {
            get
            {
                if (viewStateAccessor == null)
                {
                    // Created on first use over this control's ViewState bag and reused
                    // afterwards, so all property accessors of one control share a single
                    // instance.
                    viewStateAccessor = new ViewStateAccessor(ViewState);
                }

                return viewStateAccessor;
            }
        }

        ////////////////////////////////////////////////////////////////////////////////
        // Methods

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
            // The client script is delivered through ScriptManager, so a page without one fails
            // here with InvalidOperationException instead of rendering a validator that has no
            // script.
            if (scriptManager == null)
            {
                string message = Daldalio.Adaxes.Utils.ExceptionHelper.FormatMessage(global::Resources.Strings.ErrorScriptManagerRequiredTemplate,
                    new object[] { typeof(ScriptManager).FullName });
                throw new InvalidOperationException(message);
            }

            // Downlevel browsers get no script include; AddAttributesToRender also skips the
            // client parameters for them.
            if (RenderUplevel)
            {
                // During a partial-page update, the static RegisterClientScriptInclude with a
                // fixed key makes the async response carry the include. On a full request the file
                // is added to the ScriptManager's Scripts collection instead.
                if (scriptManager.IsInAsyncPostBack)
                {
                    ScriptManager.RegisterClientScriptInclude(
                        this, typeof(BaseValidator), "Daldalio.Adaxes.Validators",
                        ResolveClientUrl("~/ClientSide/Validators.js"));
                }
                else
                {
                    scriptManager.Scripts.Add(new ScriptReference("~/ClientSide/Validators.js"));
                }
            }

            // This runs on every pre-render after the script step, whether or not the browser is
            // uplevel.
            CssClass = HtmlUtils.AddCssClass(CssClass, defaultCssClass);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // For downlevel browsers, or when EnableClientScript is off, nothing at all is written
            // here, not even the id attribute.
            if (RenderUplevel && EnableClientScript)
            {
                // The collected parameters are serialized to JSON with the shared static
                // JavaScriptSerializer and registered, encoded, as the validatorinitparams expando
                // on the element with this ClientID.
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                AddClientScriptParameters(parameters);

                // EnsureID assigns an ID if the control has none, so ClientID is the same for the
                // id attribute and for the expando registration.
                EnsureID();
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
                //// Since validator isn't visible control, 
                //// we use css class for add style
                if (!string.IsNullOrEmpty(CssClass))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
                }

                //// We use the expando attribute method in order to not overwrite any attributes 
                //// that the user might add in AddAttributesToRender
                ScriptManager.RegisterExpandoAttribute(
                    this, ClientID, "validatorinitparams", 
                    javaScriptSerializer.Serialize(parameters), true);
            }

            //// We do not call base.AddAttributesToRender(writer) because we
            //// don't need styling information.
        }

        /// <summary>
        /// A key is added only when its value differs from the control's default. For example, a
        /// validator with ControlToValidate set, Display Dynamic and a client function yields
        /// controltovalidate with that control's client ID, evaluationfunction and display Dynamic.
        /// Dictionary.Add throws ArgumentException for a key that is already present, so overrides
        /// that call this method must use other keys.
        /// </summary>
        protected virtual void AddClientScriptParameters(IDictionary<string, object> initParameters)
        {
            if (initParameters == null)
            {
                throw new ArgumentNullException("initParameters");
            }

            if (!string.IsNullOrEmpty(ControlToValidate))
            {
                // GetControlRenderID turns the server ID into the rendered client ID, which the
                // script can look up.
                initParameters.Add("controltovalidate", GetControlRenderID(ControlToValidate));
            }

            if (!string.IsNullOrEmpty(ClientScriptValidationFunction))
            {
                initParameters.Add("evaluationfunction", ClientScriptValidationFunction);
            }

            if (SetFocusOnError)
            {
                initParameters.Add("focusOnError", "t");
            }

            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                initParameters.Add("errormessage", ErrorMessage);
            }

            // Static is the default and is omitted; Dynamic or None is written as its enum name.
            if (Display != ValidatorDisplay.Static)
            {
                initParameters.Add("display", PropertyConverter.EnumToString(typeof(ValidatorDisplay), Display));
            }

            // isvalid and enabled are sent only when false, so the client otherwise treats the
            // validator as valid and enabled.
            if (!IsValid)
            {
                initParameters.Add("isvalid", "False");
            }

            if (!Enabled)
            {
                initParameters.Add("enabled", "False");
            }

            if (!string.IsNullOrEmpty(ValidationGroup))
            {
                initParameters.Add("validationGroup", ValidationGroup);
            }

            if (PerformValidationOnlyOnSubmit)
            {
                initParameters.Add("performvalidationonlyonsubmit", true);
            }
        }

        /// <summary>
        /// Finds the control in this validator's naming container and reads the property named by
        /// its ValidationProperty attribute, returning the raw object rather than a string. It
        /// returns null when the ID is not found and also when the control has no such property.
        /// </summary>
        protected object GetControlValidationValueAsObject(string controlID)
        {
            Control toValidate = NamingContainer.FindControl(controlID);
            if (toValidate == null)
            {
                return null;
            }

            // first, try to find [ValidationProperty] attribute on the control
            PropertyDescriptor validationProperty =
                BaseValidator.GetValidationProperty(toValidate);

            if (validationProperty == null)
            {
                return null;  // nothing to validate in this control (or it is not a validatable control at all)
            }
            else
            {
                return validationProperty.GetValue(toValidate);
            }
        }

        string IControl.ResolveUrl(string relativeUrl)
        {
            return ResolveUrl(relativeUrl);
        }

        /// <summary>
        /// The explicit IControl events add and remove handlers on the control's own Init, Load and
        /// PreRender events.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { Init += value; }
            remove { Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { Load += value; }
            remove { Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { PreRender += value; }
            remove { PreRender -= value; }
        }

        ////////////////////////////////////////////////////////////////////////////////
        // Fields

        static readonly JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
    }
}
