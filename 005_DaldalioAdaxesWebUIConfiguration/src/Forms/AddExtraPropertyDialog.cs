using System;
using System.Drawing;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    /// <summary>
    /// Takes the LDAP name of a property that the property lists do not offer. OK closes the
    /// dialog only when the name is a valid LDAP display name (<see cref="LDAPDisplayNameValidator"/>).
    /// </summary>
    internal class AddExtraPropertyDialog : Form
    {
        private readonly TextBox nameTextBox;

        public AddExtraPropertyDialog(IAdmServiceSchema serviceSchema)
        {
            this.ServiceSchema = serviceSchema;
            this.nameTextBox = ExtraNameDialogLayout.Build(this, string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.PropertyLDAPName, string.Empty).Trim(), this.OkButtonClick);
        }

        /// <summary>The schema the property belongs to.</summary>
        public IAdmServiceSchema ServiceSchema { get; private set; }

        /// <summary>The property name typed.</summary>
        public string PropertyName
        {
            get { return this.nameTextBox.Text.Trim(); }
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            var error = LDAPDisplayNameValidator.GetFirstError(this.PropertyName);
            if (error != null)
            {
                BalloonHelper.ShowBalloon(this.nameTextBox, ToolTipIcon.Error, error.Title, error.Text);
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
