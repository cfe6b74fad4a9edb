using System.Collections;

namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Interface to be implemented by "New-AdmPasswordSelfServiceEnrollment" cmdlet.
/// </summary>
interface INewAdmPasswordSelfServiceEnrollment : IIdentityCommand
{
    /// <summary>
    /// Gets the QuestionsAndAnswers parameter value.
    /// </summary>
    IDictionary QuestionsAndAnswers { get; }

    /// <summary>
    /// Gets the PassThru parameter value.
    /// </summary>
    bool PassThru { get; }
}
