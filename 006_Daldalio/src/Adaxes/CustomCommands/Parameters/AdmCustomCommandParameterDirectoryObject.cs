/*
 * A directory-object parameter for custom commands, exposed to COM. It delegates value-reference
 * resolution against a target object to the shared custom command parameter helper.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Parameters;

namespace Daldalio.Adaxes.CustomCommands.Parameters
{
  [ComVisible(true)]
  public class AdmCustomCommandParameterDirectoryObject : AdmParameterDirectoryObject, IAdmCustomCommandParameter
  {
    #region IAdmCustomCommandParameter Members

    public IAdmCustomCommandParameter ResolveValueReferences(Interop.Adsi.IAdmTop targetObjectArg, out string[] warningsArg)
    {
      return CustomCommandParameterHelper.ResolveValueReferences(this, targetObjectArg, out warningsArg);
    }    
    #endregion
  }
}
