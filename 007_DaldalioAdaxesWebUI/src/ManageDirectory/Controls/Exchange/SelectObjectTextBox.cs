/*
 * Extends the base select-object text box with a dialog that hosts an Exchange configuration
 * object list box, where the user picks entries. The list box is supplied or built in the
 * constructor, and CreateChildControls places it in the dialog's content panel. The public
 * properties forward to either the list box or the dialog. Each one calls EnsureChildControls
 * first, so the dialog exists before it is touched.
 */
using System;
using System.Web.UI;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    [ValidationProperty("Value")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/SelectObjectTextBox.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.SelectObjectTextBox")]
    [RequiredScript(typeof(BalloonExtender))]
    public class SelectObjectTextBox : SelectObjectTextBoxBase, ISelectObjectTextBox
    {
        private const string listBoxCssClass = "selectObjectTextBox-listBox";
        private const string selectObjectDialogCssClass = "selectObjectTextBox-selectObjectDialog";

        private Dialog selectDialog;
        private ExchangeConfigObjectListBox listBox;

        #region Constructor

        /// <summary>
        /// Creates the list box from the given type through Activator, so the type needs a public
        /// parameterless constructor and must derive from ExchangeConfigObjectListBox; otherwise
        /// construction throws before the other constructor's null check runs.
        /// </summary>
        public SelectObjectTextBox(Type listBoxType)
            : this((ExchangeConfigObjectListBox)Activator.CreateInstance(listBoxType))
        {
        }

        public SelectObjectTextBox(ExchangeConfigObjectListBox listBox)
        {
            if (listBox == null) throw new ArgumentNullException("listBox");
            this.listBox = listBox;
        }

        #endregion

        #region ISelectObjectTextBox Members
        /// <summary>
        /// These explicit interface members forward to the public properties below, which in turn
        /// read and write the list box.
        /// </summary>
        AdsPath ISelectObjectTextBox.RecipientPath
        {
            get { return RecipientPath; }
            set { RecipientPath = value; }
        }

        AdsPath[] ISelectObjectTextBox.RecipientPaths
        {
            get { return RecipientPaths; }
            set { RecipientPaths = value; }
        }
        #endregion
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null) throw new ArgumentNullException("descriptor");
            base.BuildScriptDescriptor(descriptor);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // selectDialog has to be assigned before the DialogWidth line, because that setter
            // writes to it and to the list box.
            selectDialog = new Dialog();
            // Sets the dialog width to 350 and, through the setter, the list box width to 330.
            DialogWidth = 350;
            selectDialog.ID = "dialog";
            selectDialog.OkButtonText = Strings.Ok;
            selectDialog.CancelButtonText = Strings.Cancel;
            this.Controls.Add(selectDialog);
            selectDialog.CssClass = selectObjectDialogCssClass + " exchangeDlg";
            
            // Add list box to the dialog's content area
            selectDialog.ContentPanel.Controls.Add(listBox);
            // Assigned after the list box is added, and it replaces whatever CssClass value the
            // list box held.
            listBox.CssClass = listBoxCssClass + " pane";
        }

        #region Properties

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "listBox")]
        public AdsPath RecipientPath
        {
            // Reads and writes the selected path on the list box itself; this control keeps no
            // copy of it.
            get
            {
                EnsureChildControls();
                return listBox.RecipientPath;
            }
            set
            {
                EnsureChildControls();
                listBox.RecipientPath = value;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "listBox")]
        public AdsPath[] RecipientPaths
        {
            get
            {
                EnsureChildControls();
                return listBox.RecipientPaths;
            }
            set
            {
                EnsureChildControls();
                listBox.RecipientPaths = value;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "listBox")]
        public string EmptyListMessage
        {
            get
            {
                EnsureChildControls();
                return listBox.EmptyListMessage;
            }
            set
            {
                EnsureChildControls();
                listBox.EmptyListMessage = value;
            }
        }

        /// <summary>
        /// The title lives on the dialog, which is only created in CreateChildControls, hence the
        /// EnsureChildControls call.
        /// </summary>
        public string DialogTitle
        {
            get
            {
                EnsureChildControls();
                return selectDialog.Title;
            }
            set
            {
                EnsureChildControls();
                selectDialog.Title = value;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode", Justification = "public API")]
        public int DialogWidth
        {
            get
            {
                EnsureChildControls();
                return selectDialog.DialogWidth;
            }
            set
            {
                EnsureChildControls();
                selectDialog.DialogWidth = value;
                // Keeps the list box 20 pixels narrower than the dialog; for example, a width of
                // 500 gives a 480 list box.
                listBox.Width = value - 20;
            }
        }
        #endregion
    }
}
