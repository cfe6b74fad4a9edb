/*
 * Hosts a wizard pane as a tab page and forwards every wizard page call to it. The wizard
 * constructor creates the TPane, docks it in a padded panel, takes the tab caption from the pane's
 * title and passes the wizard to the pane. Dispose then releases the pane together with the page.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    class HPAWizardBasePage<TPane> : TabPage, IWizardPage
        where TPane : WizardPaneControl, IWizardPage, new()
    {
        private IHomePageActionWizard wizard;
        readonly IWizardPage pane;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel controlPanel;

        /// <summary>
        /// Leaves pane unset, so the forwarding members depend on the wizard constructor having
        /// run.
        /// </summary>
        protected HPAWizardBasePage()
        {
        }

        protected HPAWizardBasePage(IHomePageActionWizard wizard)
        {
            pane = new TPane();
            InitFields(wizard, pane);
        }
        
        /// <summary>
        /// The pane is held in components, but it is also disposed directly when still alive, which
        /// covers a call with disposing false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            var paneCtrl = pane as UserControl;
            if (paneCtrl != null && !paneCtrl.IsDisposed)
            {
                paneCtrl.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// InitializeComponent runs first because it creates controlPanel; components is then
        /// replaced by a new container holding the pane, which is what Dispose releases.
        /// </summary>
        private void InitFields(IHomePageActionWizard wizardInit, IWizardPage paneInit)
        {
            InitializeComponent();
            components = new System.ComponentModel.Container();
            components.Add((IComponent)paneInit);
            var paneCtrl = (UserControl)paneInit;

            controlPanel.Controls.Add(paneCtrl);
            paneCtrl.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            paneCtrl.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            paneCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ResumeLayout(false);
            this.PerformLayout();
            // Moves the pane to the front of the panel's child order.
            controlPanel.Controls.SetChildIndex(paneCtrl, 0);

            wizard = wizardInit;
            Text = Title;
            // The wizard field is assigned before SetData, so the page and its pane refer to the
            // same wizard.
            paneInit.SetData(wizard);
        }

        public string Title
        {
            get { return pane.Title; }
        }

        public string Subtitle
        {
            get { return pane.Subtitle; }
        }

        public void UpdateData(bool save)
        {
            pane.UpdateData(save);
        }

        public bool ValidateData()
        {
            return pane.ValidateData();
        }

        public void OnNextPage(CancelEventArgs e)
        {
            pane.OnNextPage(e);
        }

        public void OnPrevPage(CancelEventArgs e)
        {
            pane.OnPrevPage(e);
        }

        public void OnWizardFinish(CancelEventArgs e)
        {
            pane.OnWizardFinish(e);
        }

        public virtual void OnBeforeShow(CancelEventArgs e)
        {
            pane.OnBeforeShow(e);
        }

        public void OnAfterShow(EventArgs e)
        {
            pane.OnAfterShow(e);
        }

        /// <summary>
        /// Only replaces this page's wizard reference; the pane is not updated.
        /// </summary>
        public void SetData(IWizard iWizard)
        {
            wizard = (IHomePageActionWizard)iWizard;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.controlPanel = new System.Windows.Forms.Panel();
            //
            //controlPanel
            //
            this.SuspendLayout();
            this.controlPanel.Margin = new System.Windows.Forms.Padding(0);
            this.controlPanel.Padding = new System.Windows.Forms.Padding(14, 40, 4, 0);
            this.controlPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(this.controlPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Padding = new System.Windows.Forms.Padding(0);
            this.Size = new System.Drawing.Size(595, 437);
            this.UseVisualStyleBackColor = true;
            this.Controls.SetChildIndex(this.controlPanel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
