using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using Resources;
using System.Globalization;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// Represents a validator that ensures an external email address is correct.
    /// </summary>
    public class ExternalEmailAddressValidator : CustomValidator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalEmailAddressValidator"/> class.
        /// </summary>
        public ExternalEmailAddressValidator()
        {
            // Set in the constructor, so the client check always runs, and markup can still
            // override it.
            ClientValidationFunction = "Daldalio.Adaxes.CustomValidator._validateExternalEmailAddress";
        }

        /// <summary>
        /// Gets or sets the ID of Mail Address Type editor.
        /// </summary>
        /// <value>The ID of Mail Address Type editor.</value>
        [DefaultValue("")]
        public string MailAddressTypeEditorID
        {
            get { return ViewStateAccessor.GetValue("MailAddressTypeEditorID", String.Empty); }
            set { ViewStateAccessor.SetValue("MailAddressTypeEditorID", value); }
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


            // The client check needs the address-type editor, so a missing ID stops rendering with
            // an exception instead of producing broken script.
            if (String.IsNullOrEmpty(MailAddressTypeEditorID))
            {
                string errMsg = String.Format(CultureInfo.CurrentCulture, Strings.RequiredPropertyIsNotSpecifiedTemplate, "MailAddressTypeEditorID", this.GetType().FullName);
                throw new InvalidOperationException(errMsg);
            }

            // The ID is looked up in this validator's naming container, so the editor must share
            // it.
            Control mailAddressTypeEditorControl = NamingContainer.FindControl(MailAddressTypeEditorID);
            // If no control is found, the raw ID is sent as-is, on the assumption that it already
            // equals the client ID.
            string mailAddressTypeEditorClientID = mailAddressTypeEditorControl != null
                                                       ? mailAddressTypeEditorControl.ClientID
                                                       : MailAddressTypeEditorID;

            initParameters.Add("mailAddressTypeEditorID", mailAddressTypeEditorClientID);

        }
    }
}
