/*
 * A date-time parameter for custom commands, exposed to COM. It resolves value references against
 * a target object through the shared custom command parameter helper.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.CustomCommands.Parameters
{
  [ComVisible(true)]
  public class AdmCustomCommandParameterDateTime : AdmParameterDateTime, IAdmCustomCommandParameter
  {
    #region IAdmCustomCommandParameter Members

    /// <summary>
    /// The result comes from the helper, which throws if it is not a custom command parameter.
    /// </summary>
    public IAdmCustomCommandParameter ResolveValueReferences(Interop.Adsi.IAdmTop targetObjectArg, out string[] warningsArg)
    {
      return CustomCommandParameterHelper.ResolveValueReferences(this, targetObjectArg, out warningsArg);
    }
    #endregion
  }
}
