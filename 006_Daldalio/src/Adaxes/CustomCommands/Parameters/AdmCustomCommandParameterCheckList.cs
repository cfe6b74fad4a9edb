/*
 * A check-list parameter for custom commands, exposed to COM. It resolves value references through
 * the shared helper, and its items are custom command check parameters.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.CustomCommands.Parameters
{
  [ComVisible(true)]
  public class AdmCustomCommandParameterCheckList : AdmParameterCheckList, IAdmCustomCommandParameter
  {
    #region IAdmCustomCommandParameter Members

    public IAdmCustomCommandParameter ResolveValueReferences(Interop.Adsi.IAdmTop targetObjectArg, out string[] warningsArg)
    {
      return CustomCommandParameterHelper.ResolveValueReferences(this, targetObjectArg, out warningsArg);
    }    
    #endregion

    #region extending AdmParameterCheckList

    /// <summary>
    /// Each new item is a custom command check parameter, so the items can resolve value references
    /// too.
    /// </summary>
    public override IAdmParameterCheck CreateItem()
    {
      return new AdmCustomCommandParameterCheck();
    }

    #endregion
  }
}
