using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Creates a customized validation server control that checks the value of a 
    /// specified input control using custom validation logic provided through an 
    /// event handler function.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal), 
     AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class CustomValidator : BaseValidator
    {
        /// <summary>
        /// One shared key object for the ServerValidate handlers kept in the Events list.
        /// </summary>
        private static readonly object eventKeyServerValidate = new object();

        /// <summary>
        /// Occurs during server-side validation of a user-defined function.
        /// </summary>
        public event ServerValidateEventHandler ServerValidate
        {
            add { this.Events.AddHandler(CustomValidator.eventKeyServerValidate, value); }
            remove { this.Events.RemoveHandler(CustomValidator.eventKeyServerValidate, value); }
        }

        /// <summary>
        /// Gets or sets the name of the client-side validation function.
        /// </summary>
        /// <value>The name of the client-side validation function.</value>
        [DefaultValue("")]
        public string ClientValidationFunction
        {
            // Kept in view state so the name survives postbacks; it defaults to an empty string,
            // meaning no client function.
            get { return this.ViewStateAccessor.GetValue("ClientValidationFunction", String.Empty); }
            set { this.ViewStateAccessor.SetValue("ClientValidationFunction", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether custom validation should be performed for targeted control with empty text.
        /// </summary>
        /// <value>
        /// <c>true</c> if validation should be performed even for empty text; otherwise <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool ValidateEmptyText
        {
            get { return this.ViewStateAccessor.GetValue("ValidateEmptyText", false); }
            set { this.ViewStateAccessor.SetValue("ValidateEmptyText", value); }
        }


        /// <summary>
        /// Gets the client script validation function.
        /// </summary>
        /// <value>The client script validation function.</value>
        protected override string ClientScriptValidationFunction
        {
            get { return "Daldalio.Adaxes.CustomValidator._validate"; }
        }


        /// <summary>
        /// Adds the client script parameters.
        /// </summary>
        /// <param name="initParameters">The init parameters.</param>
        protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
        {
            if (initParameters == null)
            {
                throw new ArgumentNullException("initParameters");
            }

            base.AddClientScriptParameters(initParameters);

            // Client settings are sent only when a client function is named; ValidateEmptyText is
            // not sent on its own without one.
            if (!String.IsNullOrEmpty(ClientValidationFunction))
            {
                initParameters.Add("clientvalidationfunction", ClientValidationFunction);
                if (ValidateEmptyText)
                {
                    initParameters.Add("validateemptytext", true);
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, determines whether the value of the input control is valid.
        /// </summary>
        /// <returns>
        /// true if the value in the input control is valid; otherwise, false.
        /// </returns>
        protected override bool EvaluateIsValid()
        {
            string controlToValidateName = this.ControlToValidate;
            string value = String.Empty;
            // With no ControlToValidate the value stays empty, so unless ValidateEmptyText is set
            // the validator passes without calling handlers.
            if (controlToValidateName.Length > 0)
            {
                value = this.GetControlValidationValue(controlToValidateName);
            }
            // Whitespace-only input counts as empty: "  " passes unchecked when ValidateEmptyText
            // is false.
            if (((value == null) || (value.Trim()).Length == 0) && (!ValidateEmptyText))
            {
                return true;
            }

            // The arguments start as invalid, so a handler that never sets IsValid makes
            // validation fail.
            ServerValidateEventArgs e = new ServerValidateEventArgs(value, false);
            this.OnServerValidate(e);
            return e.IsValid;
        }

        /// <summary>
        /// Raises the <see cref="ServerValidate"/> event.
        /// </summary>
        /// <param name="args">The <see cref="T:System.Web.UI.WebControls.ServerValidateEventArgs"/> instance containing the event data.</param>
        protected virtual void OnServerValidate(ServerValidateEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            ServerValidateEventHandler handler = this.Events[CustomValidator.eventKeyServerValidate] as ServerValidateEventHandler;
            if (handler != null)
            {
                handler(this, args);
            }
            else
            {
                // With no handler attached, validation passes rather than fails.
                args.IsValid = true;
            }
        }
    }
}
