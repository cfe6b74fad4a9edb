using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
    /// <summary>
    /// What a user enrolled with in password self-service: the policy and the answered questions.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPasswordSelfServiceEnrollmentInfo
    {
        IAdmPasswordSelfServiceQuestionWithAnswer[] QuestionsWithAnswers { get; set; }

        string PolicyGuid { get; set; }
    }
}
