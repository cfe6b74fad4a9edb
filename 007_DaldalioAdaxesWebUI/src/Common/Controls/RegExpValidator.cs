/*
 * Checks on the server and on the client that the whole input value matches ValidationExpression,
 * treating an empty value as valid.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Regexp validator. Calls a method that validates
    /// the data in a control, and returns true if the data is valid.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand,
        Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(SecurityAction.InheritanceDemand,
        Level = AspNetHostingPermissionLevel.Minimal)]
    public class RegExpValidator : BaseValidator, IRegExpValidator
    {
        /// <summary>
        /// Gets or sets the regular expression the whole input value must match.
        /// </summary>
        [DefaultValue("")]
        public string ValidationExpression
        {
            get { return ViewStateAccessor.GetValue<string>("ValidationExpression", String.Empty); }
            set { ViewStateAccessor.SetValue<string>("ValidationExpression", value); }
        }

        /// <summary>
        /// Client-side function that runs the same check in the browser.
        /// </summary>
        protected override string ClientScriptValidationFunction
        {
            get
            {
                return "Daldalio.Adaxes.RegExpValidator._validate";
            }
        }

        /// <summary>
        /// Adds the pattern under "regexp" after the base parameters, so the client function gets
        /// the same expression the server uses.
        /// </summary>
        protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
        {
            if (initParameters == null)
            {
                throw new ArgumentNullException("initParameters");
            }

            base.AddClientScriptParameters(initParameters);

            initParameters.Add("regexp", ValidationExpression);
        }
        
        protected override bool EvaluateIsValid()
        {
            string controlValue = GetControlValidationValue(ControlToValidate);
			// Empty input passes, so a field can be optional; a separate required check must
			// reject emptiness.
			if (String.IsNullOrEmpty(controlValue))
			{
				return true;
			}

            // An invalid pattern makes Regex.Match throw ArgumentException, which is caught and
            // counted as valid.
            try
            {
                Match m = Regex.Match(controlValue, ValidationExpression);
                // The match must start at 0 and cover the whole value: with "\d+" and input "12a"
                // the match "12" has length 2, not 3, so it fails. An empty pattern matches a
                // length of 0 and fails any non-empty input.
                return m.Success && m.Index == 0 && m.Length == controlValue.Length;
            }
            catch (ArgumentException)
            {
                return true;
            }

        }
    }
}
