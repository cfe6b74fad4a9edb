/*
 * Modal dialog that lets the user edit a copy of the members criteria model through an embedded
 * MembersCriteriaView and a Presenter. SetData copies the caller's model into a new one and wires
 * up the presenter and the view. GetDataFromControls copies the edited values back, so nothing
 * reaches the caller until it asks. Closing with OK is blocked while the view reports invalid
 * input.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Dialogs.CriteriaDialog;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Dialogs
{
    internal class MembersCriteriaDialog : Form
    {
        private Presenter presenter;

        private IContainer components;
        private MembersCriteriaView criteriaView;
        private Panel containerPanel;
        private Label lineLabel;
        private Button cancelButton;
        private Button okButton;

        public MembersCriteriaDialog()
        {
            InitializeComponent();

            okButton.Text = Strings.Ok;
            cancelButton.Text = Strings.Cancel;
        }

        /// <summary>
        /// Use this constructor before SetData, because the presenter receives ConfigurationType,
        /// which the parameterless constructor leaves null.
        /// </summary>
        internal MembersCriteriaDialog(string configurationType)
            : this()
        {
            ConfigurationType = configurationType;
        }

        private string ConfigurationType { get; set; }


        /// <summary>
        /// Working on a fresh copy means a cancelled dialog leaves the caller's model untouched.
        /// The view is initialised with the presenter before UpdateModel is called.
        /// </summary>
        internal void SetData(ViewModel data)
        {
            var model = new ViewModel();
            model.ShowSelected = data.ShowSelected;
            model.ComputersChecked = data.ComputersChecked;
            model.ContactsChecked = data.ContactsChecked;
            model.GroupsChecked = data.GroupsChecked;
            model.UsersCheckState = data.UsersCheckState;
            model.UsersEnabledChecked = data.UsersEnabledChecked;
            model.UsersDisabledChecked = data.UsersDisabledChecked;
            model.ShowLdapFilter = data.ShowLdapFilter;
            model.LdapFilter = data.LdapFilter;

            presenter = new Presenter(model, ConfigurationType);
            criteriaView.Init(presenter);
            presenter.UpdateModel();
        }

        /// <summary>
        /// Needs SetData to have run first, since it reads the presenter that SetData creates; the
        /// nine copied properties mirror the ones SetData copies.
        /// </summary>
        internal void GetDataFromControls(ViewModel data)
        {
            var model = presenter.Model;
            data.ShowSelected = model.ShowSelected;
            data.ComputersChecked = model.ComputersChecked;
            data.ContactsChecked = model.ContactsChecked;
            data.GroupsChecked = model.GroupsChecked;
            data.UsersCheckState = model.UsersCheckState;
            data.UsersEnabledChecked = model.UsersEnabledChecked;
            data.UsersDisabledChecked = model.UsersDisabledChecked;
            data.ShowLdapFilter = model.ShowLdapFilter;
            data.LdapFilter = model.LdapFilter;
        }

        /// <summary>
        /// Validation runs only when closing with OK, so Cancel or the close box always lets the
        /// form close. On invalid input the result is reset to None and the close is cancelled, so
        /// the dialog stays open and shows the error.
        /// </summary>
        private void MembersCriteriaDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
            {
                return;
            }

            if (criteriaView.IsValid())
            {
                return;
            }

            DialogResult = DialogResult.None;
            e.Cancel = true;
            criteriaView.ShowError();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The OK and Cancel buttons carry DialogResult values that close the form and set the
        /// result the FormClosing handler, wired here, checks.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(MembersCriteriaDialog));
            containerPanel = new Panel();
            lineLabel = new Label();
            cancelButton = new Button();
            okButton = new Button();
            criteriaView = new MembersCriteriaView();
            containerPanel.SuspendLayout();
            SuspendLayout();

            containerPanel.Controls.Add(lineLabel);
            containerPanel.Controls.Add(cancelButton);
            containerPanel.Controls.Add(okButton);
            containerPanel.Controls.Add(criteriaView);
            resources.ApplyResources(containerPanel, "containerPanel");
            containerPanel.Name = "containerPanel";

            resources.ApplyResources(lineLabel, "lineLabel");
            lineLabel.BorderStyle = BorderStyle.Fixed3D;
            lineLabel.Name = "lineLabel";

            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;

            resources.ApplyResources(okButton, "okButton");
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;

            resources.ApplyResources(criteriaView, "criteriaView");
            criteriaView.Name = "criteriaView";

            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(containerPanel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MembersCriteriaDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += MembersCriteriaDialog_FormClosing;
            containerPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
