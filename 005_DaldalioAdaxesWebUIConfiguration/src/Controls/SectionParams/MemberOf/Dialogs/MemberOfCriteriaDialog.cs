// The criteria dialog of the member-of section, written after MembersCriteriaDialog (the members section's),
// over the member-of criteria view and its group scope and type check boxes.
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Dialogs.CriteriaDialog;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Dialogs
{
    /// <summary>
    /// A modal dialog for member-of criteria. The caller builds it with the configuration type and
    /// calls SetData before showing it. After OK it calls GetDataFromControls, because presenter
    /// stays null until SetData. FormClosing keeps an OK close from finishing while the criteria
    /// view is invalid.
    /// </summary>
    internal class MemberOfCriteriaDialog : Form
    {
        private Presenter presenter;

        private IContainer components;
        private MemberOfCriteriaView criteriaView;
        private Panel containerPanel;
        private Label lineLabel;
        private Button cancelButton;
        private Button okButton;

        public MemberOfCriteriaDialog()
        {
            InitializeComponent();

            okButton.Text = Strings.Ok;
            cancelButton.Text = Strings.Cancel;
        }

        internal MemberOfCriteriaDialog(string configurationType)
            : this()
        {
            // The parameterless constructor leaves this null, and SetData passes it on to the
            // Presenter as it is.
            ConfigurationType = configurationType;
        }

        private string ConfigurationType { get; set; }


        internal void SetData(ViewModel data)
        {
            // Editing a copy leaves the caller's model untouched until GetDataFromControls copies
            // the values back, so Cancel discards the edits.
            var model = new ViewModel();
            model.ShowSelected = data.ShowSelected;
            model.DomainLocalChecked = data.DomainLocalChecked;
            model.GlobalChecked = data.GlobalChecked;
            model.UniversalChecked = data.UniversalChecked;
            model.SecurityChecked = data.SecurityChecked;
            model.DistributionChecked = data.DistributionChecked;
            model.ShowLdapFilter = data.ShowLdapFilter;
            model.LdapFilter = data.LdapFilter;

            presenter = new Presenter(model, ConfigurationType);
            criteriaView.Init(presenter);
            presenter.UpdateModel();
        }

        internal void GetDataFromControls(ViewModel data)
        {
            // Fails with a null presenter if SetData was not called first.
            var model = presenter.Model;
            data.ShowSelected = model.ShowSelected;
            data.DomainLocalChecked = model.DomainLocalChecked;
            data.GlobalChecked = model.GlobalChecked;
            data.UniversalChecked = model.UniversalChecked;
            data.SecurityChecked = model.SecurityChecked;
            data.DistributionChecked = model.DistributionChecked;
            data.ShowLdapFilter = model.ShowLdapFilter;
            data.LdapFilter = model.LdapFilter;
        }

        private void MemberOfCriteriaDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only an OK close is checked; Cancel or the close box always closes.
            if (DialogResult != DialogResult.OK)
            {
                return;
            }

            if (criteriaView.IsValid())
            {
                return;
            }

            // Resetting DialogResult and cancelling the close keeps the dialog open while the view
            // shows its error.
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
        /// Positions come from criteriaView's size. The separator line sits 8 below the view, and
        /// Cancel sits 18 below it at the view's right edge. OK is placed 6 to Cancel's left, and
        /// the client area adds an 8-pixel margin around it all.
        /// </summary>
        private void InitializeComponent()
        {
            containerPanel = new Panel();
            lineLabel = new Label();
            cancelButton = new Button();
            okButton = new Button();
            criteriaView = new MemberOfCriteriaView();
            containerPanel.SuspendLayout();
            SuspendLayout();

            containerPanel.Controls.Add(lineLabel);
            containerPanel.Controls.Add(cancelButton);
            containerPanel.Controls.Add(okButton);
            containerPanel.Controls.Add(criteriaView);
            containerPanel.Dock = DockStyle.Fill;
            containerPanel.Name = "containerPanel";

            lineLabel.SetBounds(8, criteriaView.Height + 8, criteriaView.Width, 2);
            lineLabel.BorderStyle = BorderStyle.Fixed3D;
            lineLabel.Name = "lineLabel";

            cancelButton.Location = new System.Drawing.Point(criteriaView.Width + 8 - cancelButton.Width, criteriaView.Height + 18);
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;

            okButton.Location = new System.Drawing.Point(cancelButton.Left - okButton.Width - 6, cancelButton.Top);
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;

            criteriaView.Location = new System.Drawing.Point(8, 8);
            criteriaView.Name = "criteriaView";

            AcceptButton = okButton;
            ClientSize = new System.Drawing.Size(criteriaView.Width + 16, criteriaView.Height + 26 + okButton.Height + 8);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(containerPanel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MemberOfCriteriaDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += MemberOfCriteriaDialog_FormClosing;
            containerPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
