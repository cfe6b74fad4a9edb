/*
 * Base tab page for wizard pages. Subclasses must supply Title, Subtitle and UpdateData, while
 * validation passes and the navigation hooks do nothing unless overridden. SetData stores the
 * owning wizard so that the page can reach it through the protected Wizard property.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.Wizard
{
    public abstract class WizardPageBase : TabPage, IWizardPage
    {
        public abstract string Title { get; }
        public abstract string Subtitle { get; }
        /// <summary>
        /// WizardBase calls this with true to read control values when leaving or closing, and with
        /// false to fill the controls when a page is shown.
        /// </summary>
        public abstract void UpdateData(bool fromControls);
        protected IWizard Wizard { get; set; }

        #region IWPage Members

        public virtual bool ValidateData()
        {
            return true;
        }

        public virtual void OnNextPage(CancelEventArgs e)
        {
        }

        public virtual void OnPrevPage(CancelEventArgs e)
        {
        }

        public virtual void OnWizardFinish(CancelEventArgs e)
        {
        }

        public virtual void OnBeforeShow(CancelEventArgs e)
        {
        }

        public virtual void OnAfterShow(EventArgs e)
        {
        }

        public void SetData(IWizard iWizard)
        {
            this.Wizard = iWizard;
        }

        #endregion
    }
}
