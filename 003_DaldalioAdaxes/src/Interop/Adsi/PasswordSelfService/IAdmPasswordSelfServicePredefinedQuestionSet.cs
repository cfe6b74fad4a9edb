/*
 * A named, read-only set of security questions, listed by the policy container's
 * PredefinedQuestions; IsDefault marks whether it is the default set.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
    /// <summary>
    /// A predefined set of security questions.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPasswordSelfServicePredefinedQuestionSet
    {
        string Name { get; }

        bool IsDefault { get; }

        string[] GetQuestions(bool defaultOnly);
    }
}
