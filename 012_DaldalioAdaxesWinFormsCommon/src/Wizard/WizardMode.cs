/*
 * The two values an IWizard's Mode property can take: Add (0) and Edit (1).
 */
namespace Daldalio.Adaxes.WinForms.Common.Wizard
{
    public enum WizardMode
    {
        Add = 0,
        Edit = 1
    }
}
