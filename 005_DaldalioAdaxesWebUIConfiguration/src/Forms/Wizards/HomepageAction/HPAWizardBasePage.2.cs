/*
 * Tab page that hosts a wizard pane control filling its padded area and forwards every IWizardPage
 * call to that pane. The protected constructor first runs the private one, which builds the page
 * and docks the pane. It then stores the wizard, takes the tab text from the pane's title and
 * hands the wizard to the pane through SetData.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing;

    using Daldalio.Adaxes.Interop.Adsi.Schema;
    using Daldalio.Adaxes.Web.UI.Configuration.Resources;    
    using Daldalio.Adaxes.Web.Configuration.Home;
    using Daldalio.Adaxes.Web.UI.Configuration.Controls;
    using Daldalio.Adaxes.WinForms.Common.Wizard;
    using Daldalio.Adaxes.WinForms.Common.Utils;
    using Daldalio.Adaxes.WinForms.Common.DataContext;
    using Daldalio.Adaxes.Web.UI.Configuration.Utils;

    internal class HPAWizardBasePage : TabPage, IWizardPage
    {
        private IHomePageActionWizard _wizard;
        private IAdmServiceSchema _schema;
        private readonly IWizardPage _pane;
        private IContainer components;

        /// <summary>
        /// Subclasses must pass a pane that is also a Control, because the chained constructor
        /// casts it.
        /// </summary>
        protected HPAWizardBasePage(IHomePageActionWizard wizard, IWizardPage pane)
            : this(pane)
        {
            _wizard = wizard;
            _schema = wizard.Schema;

            // The title comes from the pane, which the chained constructor has already created and
            // added.
            Text = Title;
            pane.SetData(_wizard);
        }

        private HPAWizardBasePage(IWizardPage pane)
        {
            InitializeComponent();

            _pane = pane;
            // This cast throws InvalidCastException if the pane is not a Control.
            Control paneControl = (Control)_pane;
            paneControl.Dock = DockStyle.Fill;
            Controls.Add(paneControl);
        }

        #region IWizardPage Members

        public string Title
        {
            get { return _pane.Title; }
        }

        public string Subtitle
        {
            get { return _pane.Subtitle; }
        }

        public void UpdateData(bool save)
        {
            _pane.UpdateData(save);
        }

        public bool ValidateData()
        {
            return _pane.ValidateData();
        }

        public void OnNextPage(CancelEventArgs e)
        {
            _pane.OnNextPage(e);
        }

        public void OnPrevPage(CancelEventArgs e)
        {
            _pane.OnPrevPage(e);
        }

        public void OnWizardFinish(CancelEventArgs e)
        {
            _pane.OnWizardFinish(e);
        }

        /// <summary>
        /// Only replaces this page's wizard reference; the pane keeps the wizard it was given at
        /// construction.
        /// </summary>
        public void SetData(IWizard wizard)
        {
            _wizard = (IHomePageActionWizard)wizard;
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the page's margin, padding and size; the docked pane fills the area inside the
        /// padding.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // HPAWizardBasePage
            // 
            this.Margin = new Padding(0);
            this.Padding = new Padding(14, 40, 4, 0);
            this.Size = new Size(595, 437);
            this.UseVisualStyleBackColor = true;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
