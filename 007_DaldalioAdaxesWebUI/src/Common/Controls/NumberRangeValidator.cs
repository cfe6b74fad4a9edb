/*
 * Checks a numeric value only in the browser. The bounds, the required and integer-only flags and
 * three messages are kept in view state. AddClientScriptParameters reads them at render time and
 * passes them to the client validation function. Server-side evaluation never rejects a value, so
 * any server logic that needs a valid number has to check it again.
 */
using System.Web;
using System.Web.UI;
using System.Security.Permissions;
using System.Collections.Generic;
using System;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class NumberRangeValidator : BaseValidator
    {
        /// <summary>
        /// Gets or sets the minimum allowable value of the associated control.
        /// </summary>
        public double MinValue
        {
            // Both bounds read as 0 until they are assigned. If only MaxValue is set, the lower
            // bound sent to the client is still 0.
            get { return ViewStateAccessor.GetValue<double>("MinValue", 0); }
            set { ViewStateAccessor.SetValue("MinValue", value); }
        }

        /// <summary>
        /// Gets or sets the maximum allowable value of the associated control.
        /// </summary>
        public double MaxValue
        {
            get { return ViewStateAccessor.GetValue<double>("MaxValue", 0); }
            set { ViewStateAccessor.SetValue("MaxValue", value); }
        }

        public bool IsRequired
        {
            get
            {
                // The flags default to false when never set, so a plain instance is neither
                // required nor integer-only.
                return ViewStateAccessor.GetValue<bool>("IsRequired", false);
            }
            set
            {
                ViewStateAccessor.SetValue<bool>("IsRequired", value);
            }
        }

        public bool IsIntegerRequired
        {
            get
            {
                // View-state keys are case-sensitive strings, so each getter and setter pair must
                // use exactly the same spelling. Here that spelling is "isIntegerRequired", not
                // "IsIntegerRequired".
                return ViewStateAccessor.GetValue<bool>("isIntegerRequired", false);
            }
            set
            {
                ViewStateAccessor.SetValue<bool>("isIntegerRequired", value);
            }
        }

        public string OutOfRangeMessage
        {
            get
            {
                // Messages default to an empty string, and that empty string is what the client
                // receives when no message was set.
                return ViewStateAccessor.GetValue<string>("outOfRangeMessage", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue<string>("outOfRangeMessage", value);
            }
        }
  
        public string InvalidValueMessage
        {
            get
            {
                return ViewStateAccessor.GetValue<string>("invalidValueMessage", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue<string>("invalidValueMessage", value);
            }
        }

        public string RequiredMessage
        {
            get
            {
                return ViewStateAccessor.GetValue<string>("requiredMessage", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue<string>("requiredMessage", value);
            }
        }

        /// <summary>
        /// Validation is performed on the client side only; the server side always passes.
        /// </summary>
        /// <returns>Always true.</returns>
        protected override bool EvaluateIsValid()
        {
            return true;
        }

        /// <summary>
        /// This is used internally by the base class.
        /// </summary>
        protected override string ClientScriptValidationFunction
        {
            get
            {
                return "Daldalio.Adaxes.NumberRangeValidator._validate";
            }
        }

        protected override void AddClientScriptParameters(
            IDictionary<string, Object> initParameters)
        {
            // A null dictionary is rejected before the base class gets a chance to add to it.
            if (initParameters == null)
                throw new ArgumentNullException("initParameters");

            // The base adds its own entries first. IDictionary.Add throws ArgumentException on a
            // duplicate key, so the names added below must never clash with keys the base class
            // uses.
            base.AddClientScriptParameters(initParameters);

            // Values come from the property getters at this point, so any assignment made before
            // the control renders reaches the client.
            initParameters.Add("minvalue", MinValue);
            initParameters.Add("maxvalue", MaxValue);
            initParameters.Add("isrequired", IsRequired);
            initParameters.Add("isintegerrequired", IsIntegerRequired);
            initParameters.Add("outofrangemsg", OutOfRangeMessage);
            initParameters.Add("invalidvaluemsg", InvalidValueMessage);
            initParameters.Add("requiredmsg", RequiredMessage);
        }
    }
}
