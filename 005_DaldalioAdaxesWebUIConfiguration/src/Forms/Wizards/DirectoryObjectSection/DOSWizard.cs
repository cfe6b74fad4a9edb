/*
 * Runs a wizard that adds or edits a directory object section. It is built on WizardBase with a
 * fixed size and two pages. The WizardData constructor stores the data, copies its mode and
 * creates the name and contents pages. The Load handler then registers the pages, adding the
 * contents page only in Add mode. The navigation overrides route from the name page to the
 * contents page and back, and leave every other case to the base class.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection.Pages;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection
{
    internal partial class DOSWizard : WizardBase, IDomainObjectSectionWizard
    {
        #region Public members

        #region Constructor
        public DOSWizard()
            :
            base(new Size(605 + 1, 517 + 1), true)
        {
            InitializeComponent();

            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Runs the parameterless constructor first, which calls InitializeComponent and so hooks
        /// Load. The pages are created here but added only when Load fires. Used alone, the
        /// parameterless constructor leaves Data and both page fields null.
        /// </summary>
        public DOSWizard(WizardData wizardData) : this()
        {
            Data = wizardData;
            
            // Mode is the wizard's own property, copied from the data. Caption reads this copy,
            // while the navigation and page registration read Data.Mode.
            Mode = wizardData.Mode;
            
            Initialize();

            StartPosition = FormStartPosition.CenterParent;
        }

        #endregion

        #region Public properties

        #region Caption
        public override string Caption
        {
            get
            {
                string caption = ModeAddCaption;

                if (Mode == WizardMode.Add)
                {
                    return caption;
                }

                // For example, an edit caption "Edit" and a designation "Users" produce "Edit -
                // Users".
                caption = ModeEditCaption + " - "
                    + Data.SelectedSectionDesignation;

                return caption;
            }
        }
        #endregion

        public WizardData Data
        {
            get;
            set;
        }
        #endregion

        #endregion

        #region Protected members

        #region Disposing
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // The pages are created by this wizard, so it releases them here together with the
                // components container.
                namePage.SafeDispose();
                contentsPage.SafeDispose();

            }

            base.Dispose(disposing);
        }
        #endregion

        #region GetNextPageType
        public override Type GetNextPageType()
        {
            // The page order is fixed at name, then contents (Add mode only). Any other case falls
            // through to the base navigation.
            if (CurrentPage is SectionNamePage && Data.Mode == WizardMode.Add)
            {
                return typeof(SectionContentsPage);
            }

            return base.GetNextPageType();
        }
        #endregion

        #region GetPreviousPageType
        public override Type GetPreviousPageType()
        {
            // In Edit mode the contents page is never added, so this branch is reached only in Add
            // mode.
            if (CurrentPage is SectionContentsPage)
            {
                return typeof(SectionNamePage);
            }

            return base.GetPreviousPageType();
        }
        #endregion
        #endregion

        #region Private members

        #region Fields

        #region Pages
        private SectionNamePage namePage;
        private SectionContentsPage contentsPage;
        #endregion

        #endregion

        #region Methods

        #region Initialize()
        private void Initialize()
        {
            // Each page receives this wizard, which it passes on to its pane during construction.
            namePage = new SectionNamePage(this);
            contentsPage = new SectionContentsPage(this);
        }
        #endregion

        #region AddWizardPages()
        private void AddWizardPages()
        {
            AddWizardPage(namePage);

            // Any mode other than Add shows the name page alone, which matches GetNextPageType
            // offering no next page from it.
            if (Data.Mode != WizardMode.Add)
            {
                return;
            }

            AddWizardPage(contentsPage);
        }
        #endregion

        #region Wizard_Load()
        private void Wizard_Load(object sender, EventArgs e)
        {
            // Data must already be set when the form loads, because AddWizardPages reads
            // Data.Mode.
            AddWizardPages();
        }
        #endregion

        #endregion

        #endregion
    }
}
