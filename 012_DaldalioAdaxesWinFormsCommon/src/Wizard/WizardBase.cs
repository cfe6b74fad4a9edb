/*
 * A dialog form that hosts IWizardPage tab pages in a PageTabControl. In Edit mode it works as a
 * tabbed property sheet with OK and Cancel, and in other modes as a wizard with a hidden tab strip
 * and Previous, Next and Finish buttons. Navigation first asks the leaving page and then the
 * target page, through a CancelEventArgs, before it assigns CurrentPage. Tab selection events
 * validate and save the leaving page and load the arriving one. Closing with OK validates and
 * saves the current page. Only the protected constructor sets the size and builds the controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.Wizard
{
    public partial class WizardBase : Form, IWizard
    {
        /// <summary>
        /// The layout size that the designer code positions every button against, so it must be set
        /// before InitializeComponent runs.
        /// </summary>
        private readonly Size wizardSize;
        private readonly bool showHeader;
        private ComponentResourceManager resources;

        #region Constructors & Destructors

        public WizardBase()
        {
        }

        protected WizardBase(Size size, bool showHeader)
        {
            wizardSize = size;
            this.showHeader = showHeader;
            resources = new ComponentResourceManager(typeof(WizardBase));
            InitializeComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// A modal dialog closes on its own once DialogResult is set, so Close is called only for a
        /// modeless form.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            if (!Modal)
            {
                Close();
            }
        }

        /// <summary>
        /// The current page can veto finishing by setting Cancel; in that case the form stays open.
        /// </summary>
        private void finishButton_Click(object sender, EventArgs e)
        {
            CancelEventArgs wizardFinishingArgs = new CancelEventArgs();
            CurrentPage.OnWizardFinish(wizardFinishingArgs);
            if (!wizardFinishingArgs.Cancel)
            {
                DialogResult = DialogResult.OK;
                if (!Modal)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// One args object serves both checks, so if the leaving page does not cancel, the target
        /// page sees Cancel still false.
        /// </summary>
        private void nextButton_Click(object sender, EventArgs e)
        {
            CancelEventArgs cancelArgs = new CancelEventArgs();

            // Inform the page we are leaving
            CurrentPage.OnNextPage(cancelArgs);
            if (cancelArgs.Cancel)
            {
                return;
            }

            // At the last page GetNextPageType returns the current page's type, so the lookup
            // finds the first page of that type, often the current page itself.
            IWizardPage nextPage = GetPageByType(GetNextPageType());
            if (nextPage == null)
            {
                return;
            }

            // Allow the new page to cause us to abort
            nextPage.OnBeforeShow(cancelArgs);
            if (cancelArgs.Cancel)
            {
                return;
            }

            // Assigning CurrentPage changes the selected tab, so the Deselecting and Selecting
            // handlers below also run and can still stop the move.
            CurrentPage = nextPage;
        }

        private void previousButton_Click(object sender, EventArgs e)
        {
            CancelEventArgs cancelArgs = new CancelEventArgs();

            // Inform the page we are leaving
            CurrentPage.OnPrevPage(cancelArgs);
            if (cancelArgs.Cancel)
            {
                return;
            }

            IWizardPage prevPage = GetPageByType(GetPreviousPageType());
            if (prevPage == null)
            {
                return;
            }

            // Allow the new page to cause us to abort
            prevPage.OnBeforeShow(cancelArgs);
            if (cancelArgs.Cancel)
            {
                return;
            }

            CurrentPage = prevPage;
        }

        /// <summary>
        /// The layout is chosen here and not in the constructor because Mode is set after
        /// construction.
        /// </summary>
        private void wizardBase_Load(object sender, EventArgs e)
        {
            if (Mode == WizardMode.Edit)
            {
                AcceptButton = okButton;
                titleLabel.Visible = false;
                separatorLabel.Visible = false;
                previousButton.Visible = false;
                nextButton.Visible = false;
                finishButton.Visible = false;
                subtitleLabel.Location = new System.Drawing.Point(14, 17);
                pageTabControl.Location = new System.Drawing.Point(10, 10);
                // For a size of 500 by 400 this gives a 500 by 351 tab area, Cancel at (210, 373)
                // and a 520 by 407 client area.
                pageTabControl.Size = new System.Drawing.Size(wizardSize.Width, wizardSize.Height - 49);
                cancelButton.Location = new Point(wizardSize.Width - 290, wizardSize.Height - 27);
                ClientSize = new Size(wizardSize.Width + 20, wizardSize.Height + 7);
            }
            else
            {
                okButton.Visible = false;
                pageTabControl.HideTabFrame = true;
                if (!showHeader)
                {
                    titleLabel.Visible = false;
                    subtitleLabel.Visible = false;
                    pageTabControl.Location = new System.Drawing.Point(0, 0);
                    pageTabControl.Size = new System.Drawing.Size(wizardSize.Width, wizardSize.Height - 49);
                }
            }
        }

        /// <summary>
        /// InitializeComponent suspends layout and never resumes it, so layout is resumed here. A
        /// page must already be selected, because CurrentPage is used without a null check.
        /// </summary>
        private void wizardBase_Shown(object sender, EventArgs e)
        {
            ResumeLayout(false);
            PerformLayout();
            PerformAutoScale();

            // Force an update of the page controls
            CurrentPage.UpdateData(false);
            UpdateControls();
            CenterToParent();
        }

        private void wizardBase_Closing(object sender, FormClosingEventArgs e)
        {
            // Only an OK close validates; Cancel or the window close box skip both validation and
            // saving.
            if (DialogResult == DialogResult.OK)
            {
                // Validate the current page
                if (!CurrentPage.ValidateData())
                {
                    // Not valid - not allow to close
                    e.Cancel = true;
                    return;
                }

                // Read data from the current page
                CurrentPage.UpdateData(true);
            }
        }

        private void pageTabControl_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            IWizardPage currentPage = e.TabPage as IWizardPage;

            // A tab that is not an IWizardPage can never be left.
            if (currentPage == null)
            {
                e.Cancel = true;
                return;
            }

            // An invalid page keeps the selection, so nothing is saved from it.
            if (!currentPage.ValidateData())
            {
                e.Cancel = true;
                return;
            }

            // Allow the current page to read data from the controls
            currentPage.UpdateData(true);
        }

        private void pageTabControl_Selecting(object sender, TabControlCancelEventArgs e)
        {
            IWizardPage alwaysPage = e.TabPage as IWizardPage;

            if (alwaysPage == null)
            {
                e.Cancel = true;
                return;
            }

            // Allow the new page to cause us to abort
            CancelEventArgs cancelArgs = new CancelEventArgs(false);
            alwaysPage.OnBeforeShow(cancelArgs);
            if (cancelArgs.Cancel)
            {
                e.Cancel = true;
                return;
            }

            alwaysPage.UpdateData(false);
            UpdateControls();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Mode must be set before pages are added, because each page takes its visual-style
        /// background flag from Mode at the moment it is added.
        /// </summary>
        protected void AddWizardPage(TabPage page)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            // fix in edit mode for correct colors on controls
            page.UseVisualStyleBackColor = Mode == WizardMode.Edit;

            pageTabControl.Controls.Add(page);
        }

        public virtual string GetWindowTitleText()
        {
            if (CurrentPage == null)
                return Caption;
            switch (Mode)
            {
                case WizardMode.Add:
                    if (string.IsNullOrEmpty(CurrentPage.Title))
                    {
                        return Caption;
                    }
                    // The TitleTemplate resource receives Caption as argument 0 and the page title
                    // as argument 1.
                    return string.Format(CultureInfo.CurrentCulture, resources.GetString("TitleTemplate") ?? string.Empty, Caption, CurrentPage.Title);
                case WizardMode.Edit:
                    return Caption;
                default:
                    return Caption;
            }
        }

        protected void UpdateControls()
        {
            if (CurrentPage == null)
                return;

            Text = GetWindowTitleText();

            // change parent for dynamic control
            if (WizardMode.Edit == Mode)
            {
                // In Edit mode the subtitle label is moved onto the page, since the tab control
                // covers the form area where the label sits.
                subtitleLabel.Parent = CurrentPage as Control;
            }

            titleLabel.Text = CurrentPage.Title;
            titleLabel.BringToFront();

            subtitleLabel.Text = CurrentPage.Subtitle;
            subtitleLabel.BringToFront();

            // These lines can only turn the buttons off: a button stays enabled only if
            // SetWizardButtons enabled it and the index allows it. For example, index 0 always
            // disables Previous.
            previousButton.Enabled = previousButton.Enabled && pageTabControl.SelectedIndex > 0;
            nextButton.Enabled = nextButton.Enabled && pageTabControl.SelectedIndex < (pageTabControl.TabCount - 1);
        }

        /// <summary>
        /// The match is on exact runtime type, so a subclass of the requested type does not match
        /// and the first page of that type wins. A match that is not an IWizardPage gives null.
        /// </summary>
        private IWizardPage GetPageByType(Type type)
        {
            foreach (TabPage page in pageTabControl.TabPages)
            {
                if (page.GetType() == type)
                {
                    return page as IWizardPage;
                }
            }
            return null;
        }

        #endregion

        #region Properties

        public virtual string Caption { get; protected set; }

        [Localizable(false)]
        public IWizardPage CurrentPage
        {
            get
            {
                if (pageTabControl == null)
                {
                    return null;
                }
                if (pageTabControl.SelectedTab == null)
                {
                    return null;
                }

                // The cast throws if the selected tab is not an IWizardPage.
                return (IWizardPage)pageTabControl.SelectedTab;
            }
            set
            {
                if (pageTabControl == null)
                {
                    return;
                }

                pageTabControl.SelectedTab = (TabPage)value;
                // OnAfterShow fires only if the selection actually landed on the value, so a
                // cancelled Selecting does not notify the page.
                if (value != null && pageTabControl.SelectedTab == (TabPage)value)
                {
                    value.OnAfterShow(EventArgs.Empty);
                }
            }
        }


        public WizardMode Mode { get; set; }

        [Localizable(true)]
        [Browsable(true)]
        public string ModeEditCaption { get; set; }

        [Localizable(true)]
        [Browsable(true)]
        public string ModeAddCaption { get; set; }

        #endregion

        /// <summary>
        /// A bit mask: 1 enables Previous, 2 Next and 4 Finish. Later checks overwrite
        /// AcceptButton, so a visible and enabled OK outranks Finish, which outranks Next. For
        /// example, 6 enables Next and Finish, disables Previous, and makes Finish the accept
        /// button.
        /// </summary>
        public virtual void SetWizardButtons(int buttons)
        {
            nextButton.Enabled = (buttons & 2) > 0;
            previousButton.Enabled = (buttons & 1) > 0;
            finishButton.Enabled = (buttons & 4) > 0;

            if (nextButton.Visible && nextButton.Enabled)
            {
                AcceptButton = nextButton;
            }
            if (finishButton.Visible && finishButton.Enabled)
            {
                AcceptButton = finishButton;
            }
            if (okButton.Visible && okButton.Enabled)
            {
                AcceptButton = okButton;
            }
        }

        public virtual Type GetNextPageType()
        {
            int i = pageTabControl.SelectedIndex;
            // The index is clamped at the last page: with three pages, index 2 stays 2.
            if (i < (pageTabControl.TabCount - 1)) { i++; }
            return pageTabControl.TabPages[i].GetType();
        }

        public virtual Type GetPreviousPageType()
        {
            int i = pageTabControl.SelectedIndex;
            // The index is clamped at the first page, so from index 0 the type of page 0 is
            // returned.
            if (i > 0) { i--; }
            return pageTabControl.TabPages[i].GetType();
        }
    }
}
