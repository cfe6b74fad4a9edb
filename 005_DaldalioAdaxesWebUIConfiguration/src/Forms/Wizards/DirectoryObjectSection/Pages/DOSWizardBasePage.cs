/*
 * Hosts a pane control of type TPane in a wizard tab page and forwards the wizard page calls to
 * it. The wizard constructor creates the pane, keeps it through a WeakReference wrapper, adds it
 * to a components container, docks it into a padded panel and hands it the wizard. Each forwarding
 * member first tries to get the pane from the weak reference and does nothing when that fails. In
 * that case Title and Subtitle return empty strings and ValidateData returns false. OnAfterShow
 * does nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection.Pages
{
    /// <summary>
    /// TPane must implement IWizardPage, have a parameterless constructor and, because of the casts
    /// in InitFields, also be a UserControl; otherwise an InvalidCastException is thrown.
    /// </summary>
    internal class DOSWizardBasePage<TPane> : TabPage, IWizardPage
        where TPane : IWizardPage, new()
    {
        private IDomainObjectSectionWizard wizard;
        /// <summary>
        /// The pane is referenced weakly here. It is also held by the components container and by
        /// the panel's control collection.
        /// </summary>
        readonly Daldalio.Adaxes.Utils.WeakReference<IWizardPage> pane;
        private System.ComponentModel.IContainer components;
        private Panel controlPanel;

        protected DOSWizardBasePage()
        {
        }

        protected DOSWizardBasePage(IDomainObjectSectionWizard wizard)
        {
            IWizardPage pnll;

            // The new() constraint lets the base page build the pane itself, so subclasses such as
            // SectionContentsPage only pass the wizard.
            pnll = new TPane();

            pane = new Daldalio.Adaxes.Utils.WeakReference<IWizardPage>(pnll);
            InitFields(wizard, pnll);
        }

        #region IWizardPage Members

        #region Public members

        #region Title
        public string Title
        {
            get
            {
                IWizardPage p;

                if (!pane.TryGetTarget(out p))
                {
                    return string.Empty;
                }

                return p.Title;
            }
        }
        #endregion

        #region Subtitle
        public string Subtitle
        {
            get
            {
                IWizardPage p;

                if (!pane.TryGetTarget(out p))
                {
                    return string.Empty;
                }

                return p.Subtitle;
            }
        }
        #endregion

        #region UpdateData(saveData)
        public void UpdateData(bool save)
        {
            DoActionOnAlivePage(pane,
                page => page.UpdateData(save)
            );
        }
        #endregion

        #region ValidateData()
        public bool ValidateData()
        {
            // Stays false unless the pane is reached and reports valid data.
            bool valid = false;

            DoActionOnAlivePage(pane,
                page => valid = page.ValidateData()
            );

            return valid;
        }
        #endregion

        #region OnNextPage(e)
        public void OnNextPage(CancelEventArgs e)
        {
            DoActionOnAlivePage(pane,
                page => page.OnNextPage(e)
            );
        }
        #endregion

        #region OnPrevPage(e)
        public void OnPrevPage(CancelEventArgs e)
        {
            DoActionOnAlivePage(pane,
                page => page.OnPrevPage(e)
            );
        }
        #endregion

        #region OnWizardFinish(e)
        public void OnWizardFinish(CancelEventArgs e)
        {
            DoActionOnAlivePage(pane,
                page => page.OnWizardFinish(e)
            );
        }
        #endregion
        #endregion

        #endregion

        #region Init fields
        #region InitFields(wizardInit, paneInit)
        private void InitFields(IDomainObjectSectionWizard wizardInit, IWizardPage paneInit)
        {
            InitializeComponent();

            // With no pane, only the empty panel built by InitializeComponent remains, and the
            // wizard is not stored.
            if (paneInit == null)
            {
                return;
            }

            // Replaces the container created in InitializeComponent. Disposing this page therefore
            // also disposes the pane through Dispose.
            components = new System.ComponentModel.Container();
            components.Add((UserControl)paneInit);

            UserControl control = (UserControl)paneInit;

            controlPanel.Controls.Add(control);

            control.AutoScaleDimensions = new SizeF(6F, 13F);
            control.AutoScaleMode = AutoScaleMode.Font;

            // Filling the panel makes the pane resize with the tab, inside the panel's padding.
            control.Dock = DockStyle.Fill;

            ResumeLayout(false);
            PerformLayout();

            // Index 0 puts the pane at the front of the panel's z-order.
            controlPanel.Controls.SetChildIndex(control, 0);

            wizard = wizardInit;
            // The pane receives the wizard only after it is docked. The tab text is then read from
            // the pane's Title.
            paneInit.SetData(wizard);

            Text = Title;
        }
        #endregion
        #endregion

        #region DoActionOnAlivePage()
        private static void DoActionOnAlivePage(
            Daldalio.Adaxes.Utils.WeakReference<IWizardPage> page,
            Action<IWizardPage> action)
        {
            // A null reference or a null action makes the call a no-op instead of throwing.
            if (page == null)
            {
                return;
            }

            if (action == null)
            {
                return;
            }

            IWizardPage p;

            if (!page.TryGetTarget(out p))
            {
                return;
            }

            action(p);
        }
        #endregion

        #region Event handlers

        #region - OnBeforeShow(e)
        public virtual void OnBeforeShow(CancelEventArgs e)
        {
            DoActionOnAlivePage(pane,
                page => page.OnBeforeShow(e)
            );
        }
        #endregion

        #region - OnAfterShow(e)
        public void OnAfterShow(EventArgs e)
        {

        }
        #endregion
        #endregion

        #region IWizard Members
        public void SetData(IWizard iWizard)
        {
            // The cast throws if the wizard does not implement IDomainObjectSectionWizard. This
            // replaces the stored wizard but does not pass it on to the pane.
            wizard = (IDomainObjectSectionWizard)iWizard;
        }
        #endregion

        #region Protected overrides
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent()
        /// <summary>
        /// The panel fills the tab, and its padding offsets the docked pane from the tab edges, 44
        /// pixels from the top.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            controlPanel = new Panel();
            SuspendLayout();

            controlPanel.Margin = new Padding(0);
            controlPanel.Padding = new Padding(14, 44, 4, 0);
            controlPanel.Dock = DockStyle.Fill;

            Controls.Add(controlPanel);
            Margin = new Padding(0);
            Padding = new Padding(0);
            Size = new Size(595, 437);
            UseVisualStyleBackColor = true;
            Controls.SetChildIndex(controlPanel, 0);

            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

    }
}
