using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    [System.Web.AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = System.Web.AspNetHostingPermissionLevel.Minimal), 
    System.Web.AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand, Level = System.Web.AspNetHostingPermissionLevel.Minimal)]
    public class MailTipValidator : BaseValidator
    {
        /// <summary>
        /// Gets the name of the client validation script function.
        /// </summary>
        protected override string ClientScriptValidationFunction
        {
            // The name must match the client-side function exactly, spelling included, or client
            // validation never runs.
            get { return "Daldalio.Adaxes.MaiTipValidator._validate"; }
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        protected override bool EvaluateIsValid()
        {
            // The check is done only on the client, so on the server the field is always valid and
            // postbacks are never blocked.
            return true;
        }

        /// <summary>
        /// Adds the validator component-specific initialization parameters to
        /// the specified dictionary.
        /// </summary>
        /// <param name="initParameters">
        /// Dictionary to which initialization parameters will be added.
        /// </param>
        protected override void AddClientScriptParameters(
            IDictionary<string, object> initParameters)
        {
            // Throws ArgumentNullException for a null dictionary.
            if (initParameters == null)
            {
                throw new ArgumentNullException("initParameters");
            }

            // The base parameters go in first; adding a key a second time would throw, so the keys
            // below must not repeat base keys.
            base.AddClientScriptParameters(initParameters);

            initParameters.Add("maxchars", MaxChars);
            initParameters.Add("maxdisplayedchars", MaxDisplayedChars);
        }

        /// <summary>
        /// Gets or sets the maximum number of characters allowed in the input
        /// string.
        /// </summary>
        public int MaxChars
        {
            // Both limits default to 0 when they have never been set in view state.
            get { return ViewStateAccessor.GetValue<int>("MaxChars", 0); }
            set { ViewStateAccessor.SetValue("MaxChars", value); }
        }

        /// <summary>
        /// Gets or sets the character number until which the characters are
        /// showed in the hint.
        /// </summary>
        public int MaxDisplayedChars
        {
            get { return ViewStateAccessor.GetValue<int>("MaxDisplayedChars", 0); }
            set { ViewStateAccessor.SetValue("MaxDisplayedChars", value); }
        }
    }
}
