using System;
using System.ComponentModel;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ldap = Daldalio.Adaxes.Ldap;
using Utils = Daldalio.Adaxes.Web.Utils;
using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.UI.Controls
{
    /// <summary>
    /// Control to select and view distinguished name. Also
    /// can be used for listing attributes.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [Daldalio.Adaxes.Web.UI.Core.ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/DNEditorControl.js")]
    [Daldalio.Adaxes.Web.UI.Core.ClientScriptComponentType("Daldalio.Adaxes.DNEditorControl")]
    public class DNEditor : DialogTextBox
    {

        #region Properties

        /// <summary>
        /// Gets or sets path to the dialog webpage.
        /// </summary>
        /// <value>Path to the dialog webpage.</value>
        [Daldalio.Adaxes.Web.UI.Core.ClientProperty, 
            Daldalio.Adaxes.Web.UI.Core.RequiredProperty,
            DefaultValue(""), UrlProperty]
        [Daldalio.Adaxes.Web.UI.Core.ClientPropertyName("dialogPage")]
        public string DialogPage
        {
            get
            {
                return ViewStateAccessor.GetValue<String>("DialogPage", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("DialogPage", value);
            }
        }

        /// <summary>
        /// Sent to client script as "domain".
        /// </summary>
        [Daldalio.Adaxes.Web.UI.Core.ClientProperty, DefaultValue("")]
        [Daldalio.Adaxes.Web.UI.Core.ClientPropertyName("domain")]
        public string Domain
        {
            get
            {
                return ViewStateAccessor.GetValue<string>(
                    "Domain", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("Domain", value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog page
        /// should list objects in domain forest only.
        /// </summary>
        /// <value>
        /// Whether dialog should list objects in domain forest only.
        /// </value>
        [Daldalio.Adaxes.Web.UI.Core.ClientProperty, DefaultValue(false)]
        [Daldalio.Adaxes.Web.UI.Core.ClientPropertyName("searchOnlyInDomainForest")]
        public bool SearchOnlyInDomainForest
        {
            get
            {
                return ViewStateAccessor.GetValue<bool>(
                    "SearchOnlyInDomainForest", false);
            }
            set
            {
                ViewStateAccessor.SetValue(
                    "SearchOnlyInDomainForest", value);
            }
        }

        /// <summary>
        /// Gets or sets types of the directory objects
        /// that should be shown in the dialog.
        /// </summary>
        /// <value>The object types.</value>
        [Daldalio.Adaxes.Web.UI.Core.ClientProperty]
        [Daldalio.Adaxes.Web.UI.Core.ClientPropertyName("objectTypes")]
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] ObjectTypes
        {
            get
            {
                // Stored in view state as an array, so it lasts across postbacks.
                return ViewStateAccessor.GetArrayValue<String>("ObjectTypes");
            }
            set
            {
                ViewStateAccessor.SetArrayValue("ObjectTypes", value);
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets the string
        /// representation of the <see cref="DNEditor"/> object.
        /// </summary>
        /// <value>The display value.</value>
        protected override string DisplayValue
        {
            get
            {
                // An empty value shows an empty box without trying to parse it.
                if (String.IsNullOrEmpty(Value))
                {
                    return String.Empty;
                }

                // A value that does not parse as a distinguished name is shown as it stands rather
                // than failing the render.
                try
                {
                    Ldap.DN dn = new Ldap.DN(Value);
                    return Utils.AdsiHelper.GetObjectFullName(dn);
                }
                catch (Ldap.InvalidDNException)
                {
                    return Value;
                }
            }
        }

        #endregion
    }
}
