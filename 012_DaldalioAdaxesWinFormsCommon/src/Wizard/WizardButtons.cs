/*
 * Bit flags for wizard navigation buttons; All is 0x7, the OR of Back, Next and Finish.
 */
using System;

namespace Daldalio.Adaxes.WinForms.Common.Wizard
{
    [Flags]
    public enum WizardButtons
    {
        None = 0x00000000,
        Back = 0x00000001,
        Next = 0x00000002,
        Finish = 0x00000004,
        All = Back | Next | Finish,
    }
}
