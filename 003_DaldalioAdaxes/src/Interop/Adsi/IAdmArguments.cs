/*
 * Declares a dual COM interface for a named parameter set: values are set by name, read back
 * formatted for a value target or unchanged, reset together, and validated.
 */
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), Guid("DB8BB39E-A26A-44C9-9971-CC01DDB3D307")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  public interface IAdmArguments
  {
    void SetParameterValue(string paramNameArg, object valueArg);
    string GetParameterValue(string paramNameArg, ADM_VALUETARGET_ENUM valueTargetArg);
    object GetParameterValueAsIs(string paramNameArg);
    void ResetAllParameterValues();
    IAdmParameter GetParameter(string nameArg);
    void ValidateParameters();
    /// <summary>
    /// Takes a flag, so this is an overload beside Object.ToString rather than a replacement for
    /// it.
    /// </summary>
    string ToString(bool formatForXmlArg);
  }
}
