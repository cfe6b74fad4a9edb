/*
 * Non-visual script component that hands the client IDs of three password check boxes to its
 * client-side script component. The server side holds only these three IDs, each kept in view
 * state and defaulting to an empty string.
 */
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
    [ClientScriptComponentType("Daldalio.Adaxes.PasswordCheckBoxesManagerComponent")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/ManageDirectory/PasswordCheckBoxesManagerComponent.js")]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class PasswordCheckBoxesManager : ScriptComponentBase
    {
        /// <summary>
        /// Marked as required and as an ID reference to an element, and sent to the client script
        /// under the name mustChangePasswordCheckBox.
        /// </summary>
        [ClientProperty]
        [RequiredProperty]
        [ClientPropertyName("mustChangePasswordCheckBox")]
        [ElementReference]
        [IDReferenceProperty]
        [DefaultValue("")]
        public string MustChangePasswordCheckBoxID
        {
            get { return ViewStateAccessor.GetValue<string>("MustChangePasswordCheckBoxID", string.Empty); }
            set { ViewStateAccessor.SetValue<string>("MustChangePasswordCheckBoxID", value); }
        }

        /// <summary>
        /// Same pattern as the first ID, sent to the client as canNotChangePasswordCheckBox.
        /// </summary>
        [ClientProperty]
        [RequiredProperty]
        [ClientPropertyName("canNotChangePasswordCheckBox")]
        [ElementReference]
        [IDReferenceProperty]
        [DefaultValue("")]
        public string CanNotChangePasswordCheckBoxID
        {
            get { return ViewStateAccessor.GetValue<string>("CanNotChangePasswordCheckBoxID", string.Empty); }
            set { ViewStateAccessor.SetValue<string>("CanNotChangePasswordCheckBoxID", value); }
        }

        /// <summary>
        /// Same pattern again, sent to the client as passwordNeverExpireCheckBox.
        /// </summary>
        [ClientProperty]
        [RequiredProperty]
        [ClientPropertyName("passwordNeverExpireCheckBox")]
        [ElementReference]
        [IDReferenceProperty]
        [DefaultValue("")]
        public string PasswordNeverExpireCheckBoxID
        {
            get { return ViewStateAccessor.GetValue<string>("PasswordNeverExpireCheckBoxID", string.Empty); }
            set { ViewStateAccessor.SetValue<string>("PasswordNeverExpireCheckBoxID", value); }
        }
    }
}
