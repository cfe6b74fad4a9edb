using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Validate email address in Email Addresses items list.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class EmailAddressValidator : BaseValidator
    {
        /// <summary>
        /// Always valid on the server; the check exists only on the client.
        /// </summary>
        protected override bool EvaluateIsValid()
        {
            return true;
        }

        protected override string ClientScriptValidationFunction
        {
            get { return "Daldalio.Adaxes.EmailAddressesEditor._validateEmailAddress"; }
        }

        /// <summary>
        /// Id of the <see cref="Daldalio.Adaxes.Web.UI.Common.Controls.ComboBox">ComboBox</see> or
        /// <see cref="Daldalio.Adaxes.Web.UI.Common.Controls.DropDownList">DropDownList</see> control,
        /// that contains Email Addresses types list, that be validated.
        /// </summary>
        /// <value>Id of the ComboBox or DropDownList control.</value>
        public string AddressTypeControl
        {
            // Defaults to an empty string, so the "addresstypecontrol" key is always sent, even
            // when it is blank.
            get { return ViewStateAccessor.GetValue<string>("AddressTypeControl", string.Empty); }
            set { ViewStateAccessor.SetValue("AddressTypeControl", value); }
        }

        /// <summary>
        /// Overridden to add the id of the address type control to the client parameters.
        /// </summary>
        protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
        {
            if (initParameters == null)
            {
                throw new ArgumentNullException("initParameters");
            }
  
            base.AddClientScriptParameters(initParameters);
            // Sent as given, not converted to a client id as the controltovalidate value is.
            initParameters.Add("addresstypecontrol", AddressTypeControl);
        }
    }
}
