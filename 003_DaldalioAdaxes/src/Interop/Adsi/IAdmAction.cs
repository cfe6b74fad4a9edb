/*
 * Declares a dual COM interface for an action run against a directory object: callers can ask
 * which operation types apply to a target, get its name in a chosen format, then call Execute.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), Guid("6FFC3374-CD3E-4e81-991E-8ACD1F02C7B7")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  public interface IAdmAction
  {
    bool IgnoreAlreadyDoneErrors { get; set; }
    /// <summary>
    /// Marshaled as a VARIANT, so COM callers receive the operation types as an untyped value.
    /// </summary>
    [return: MarshalAs(UnmanagedType.Struct)]
    object GetOperationTypes(IAdmTop targetObjectArg);
    bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg);
    string GetOperationNameByType(string objectTypeArg, ADM_ACTIONNAMEFORMAT_ENUM formatArg);
    string GetOperationName(IAdmTop targetObjectArg, ADM_ACTIONNAMEFORMAT_ENUM formatArg);
    string GetOperationNameByTypeXml(string objectTypeArg, ADM_ACTIONNAMEFORMAT_ENUM formatArg);
    string GetOperationNameXml(IAdmTop targetObjectArg, ADM_ACTIONNAMEFORMAT_ENUM formatArg);
    object Execute([In] IAdmTop targetObjectArg);
  }
}
