/*
 * Contract for a wizard host used by its pages: it holds the current page, reports the next and
 * previous page types, and keeps separate Add and Edit captions.
 */
using System;

namespace Daldalio.Adaxes.WinForms.Common.Wizard
{
    public interface IWizard
    {
        String Caption { get; }

        IWizardPage CurrentPage { get; set; }

        void SetWizardButtons(int buttons);

        Type GetNextPageType();

        Type GetPreviousPageType();

        WizardMode Mode { get; set; }

        String ModeEditCaption { get; set; }

        String ModeAddCaption { get; set; }

        String GetWindowTitleText();
    }
}
