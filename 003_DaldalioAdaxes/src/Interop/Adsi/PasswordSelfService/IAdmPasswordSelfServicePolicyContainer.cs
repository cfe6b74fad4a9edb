using System;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  using System.Runtime.InteropServices;

  /// <summary>
  /// The container of the password self-service policies.
  /// </summary>
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServicePolicyContainer : IAdmTop
  {
    /// <summary>
    /// The predefined question sets.
    /// </summary>
    IAdmPasswordSelfServicePredefinedQuestionSet[] PredefinedQuestions { get; }
  }
}
