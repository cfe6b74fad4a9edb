using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Required Validator. Verifies whether the control is not empty.
    /// Simple call a method that validates data in a control and returns
    /// the result of checking data.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand,
        Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(SecurityAction.InheritanceDemand,
        Level = AspNetHostingPermissionLevel.Minimal)]
    public class RequiredValidator : BaseValidator, IRequiredValidator
    {
        /// <summary>
        /// Gets or sets a initial value for the an input control validated by this control.
        /// </summary>
        [DefaultValue("")]
        public string InitialValue
        {
            get { return ViewStateAccessor.GetValue<string>("InitialValue", String.Empty); }
            set { ViewStateAccessor.SetValue<string>("InitialValue", value); }
        }

        protected override string ClientScriptValidationFunction
        {
            get
            {
                return "Daldalio.Adaxes.RequiredValidator._validate";
            }
        }

        protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
        {
            if (initParameters == null)
            {
                throw new ArgumentNullException("initParameters");
            }

            base.AddClientScriptParameters(initParameters);

            // An empty initial value is not sent, so the client-side script falls back to its own
            // default.
            if (!String.IsNullOrEmpty(InitialValue))
            {
                initParameters.Add("initialvalue", InitialValue);
            }
        }

        protected override bool EvaluateIsValid()
        {
            string controlValue = GetControlValidationValue(ControlToValidate);

            // Leading and trailing spaces are ignored, so "  " fails against the empty initial
            // value. A null value passes.
            return controlValue == null || !controlValue.Trim().Equals(InitialValue.Trim());
        }
    }
}
