/*
 * A check-box parameter for custom commands, exposed to COM. It adds value-reference resolution
 * against a target object by handing the work to the shared custom command parameter helper.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Parameters;

namespace Daldalio.Adaxes.CustomCommands.Parameters
{
  [ComVisible(true)]
  public class AdmCustomCommandParameterCheck : AdmParameterCheck, IAdmCustomCommandParameter
  {
    #region IAdmCustomCommandParameter Members

    /// <summary>
    /// warningsArg receives the warnings reported during resolution.
    /// </summary>
    public IAdmCustomCommandParameter ResolveValueReferences(Interop.Adsi.IAdmTop targetObjectArg, out string[] warningsArg)
    {
      return CustomCommandParameterHelper.ResolveValueReferences(this, targetObjectArg, out warningsArg);
    }
    #endregion
  }
}
