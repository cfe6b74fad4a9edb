using System;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    /// <summary>
    /// Takes the LDAP name of an object type that the object type list does not offer. OK closes
    /// the dialog only when a name is typed.
    /// </summary>
    internal class AddExtraObjectTypeDialog : Form
    {
        private readonly TextBox nameTextBox;

        public AddExtraObjectTypeDialog(IAdmServiceSchema serviceSchema)
        {
            this.ServiceSchema = serviceSchema;
            this.nameTextBox = ExtraNameDialogLayout.Build(this, Strings.SelectObjectType, this.OkButtonClick);
        }

        /// <summary>The schema the object type belongs to.</summary>
        public IAdmServiceSchema ServiceSchema { get; private set; }

        /// <summary>The object type name typed.</summary>
        public string ObjectType
        {
            get { return this.nameTextBox.Text.Trim(); }
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.ObjectType))
            {
                BalloonHelper.ShowBalloon(this.nameTextBox, ToolTipIcon.Error, Strings.EmptyObjectTypeFilterTitleText, Strings.EmptyObjectTypeText);
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
