using System;
using System.ComponentModel;

namespace Daldalio.Adaxes.WinForms.Common.Wizard
{
    /// <summary>
    /// Contract for one wizard page, which exchanges data with its hosting wizard.
    /// </summary>
    public interface IWizardPage
    {
        String Title { get; }

        String Subtitle { get; }

        /// <summary>
        /// This method is used to synchronize information from the data to the controls 
        /// or vice versa.
        /// </summary>
        /// <param name="fromControls">set to true to update information from the controls
        /// in the page, otherwise the page should update the controls according to the
        /// data object</param>
        void UpdateData(Boolean fromControls);

        /// <summary>
        /// This method is called before the wizard gets to the next page (Next button is
        /// clicked). If it returns false, then the wizard will not move on and will stay 
        /// on the current page.
        /// </summary>
        /// <returns>true if the data on the page was validated successfully</returns>
        Boolean ValidateData();

        /// <summary>
        /// Set e.Cancel to true to request that this navigation be cancelled.
        /// </summary>
        void OnNextPage(CancelEventArgs e);

        void OnPrevPage(CancelEventArgs e);

        void OnWizardFinish(CancelEventArgs e);

        void OnBeforeShow(CancelEventArgs e);

        void OnAfterShow(EventArgs e);

        /// <summary>
        /// Hands the page its hosting wizard, giving access to mode, buttons and captions.
        /// </summary>
        void SetData(IWizard iWizard);
    }
}
