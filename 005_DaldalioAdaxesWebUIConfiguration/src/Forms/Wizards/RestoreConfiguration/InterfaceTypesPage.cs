/*
 * The restore wizard's last page hosts a content pane that edits the restore map. Loading hands
 * the whole wizard to the pane and offers Back and Finish. Saving replaces the wizard's Map with a
 * list built from the pane's data. Finish saves first and then lets the pane validate, cancelling
 * the finish when it fails.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration
{
    /// <summary>
    /// The restore wizard's page that maps the configurations in the backup file to the web
    /// interfaces they are restored to (<see cref="InterfaceTypesPageContent"/>).
    /// </summary>
    internal class InterfaceTypesPage : WizardPageBase
    {
        private readonly IRestoreConfigurationWizard wizard;
        private readonly InterfaceTypesPageContent contentPane;

        public InterfaceTypesPage(IRestoreConfigurationWizard wizard)
        {
            this.wizard = wizard;
            this.contentPane = new InterfaceTypesPageContent
            {
                Name = "contentPane",
                Location = new Point(39, 30),
                Size = new Size(545, 305),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom,
            };
            this.BackColor = Color.White;
            this.Controls.Add(this.contentPane);
        }

        public override string Title
        {
            get { return String.Empty; }
        }

        public override string Subtitle
        {
            get { return String.Empty; }
        }

        public override void UpdateData(bool save)
        {
            if (save)
            {
                // ToList gives the wizard its own list instead of a sequence that is evaluated
                // lazily over the pane.
                this.wizard.Map = this.contentPane.GetData().ToList();
                return;
            }

            // The pane gets the whole wizard and reads whatever it needs from it.
            this.contentPane.SetData(this.wizard);
            // The last page: Back and Finish.
            this.wizard.SetWizardButtons((int)(WizardButtons.Back | WizardButtons.Finish));
        }

        public override bool ValidateData()
        {
            return this.contentPane.ValidateData();
        }

        public override void OnWizardFinish(CancelEventArgs e)
        {
            // Saving before validation keeps the wizard's map up to date even when Finish is
            // cancelled.
            this.UpdateData(true);
            e.Cancel = !this.ValidateData();
        }
    }
}
