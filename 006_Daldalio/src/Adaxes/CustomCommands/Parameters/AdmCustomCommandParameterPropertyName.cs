/*
 * A property-name parameter for custom commands, exposed to COM. It delegates value-reference
 * resolution against a target object to the shared custom command parameter helper.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.CustomCommands.Parameters
{
  [ComVisible(true)]
  public class AdmCustomCommandParameterPropertyName : AdmParameterPropertyName, IAdmCustomCommandParameter
  {
    #region IAdmCustomCommandParameter Members

    /// <summary>
    /// The helper throws if the resolved parameter is not a custom command parameter.
    /// </summary>
    public IAdmCustomCommandParameter ResolveValueReferences(Interop.Adsi.IAdmTop targetObjectArg, out string[] warningsArg)
    {
      return CustomCommandParameterHelper.ResolveValueReferences(this, targetObjectArg, out warningsArg);
    }
    #endregion
  }
}
