/*
 * Serializes an object to JSON and loads it from JSON, with parameters passed as a separate JSON
 * string.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [Guid("D24E9EB6-111F-4A0A-AD70-73522D8106C9"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmConfigObjectJson
  {
    string ToJson(string paramsJsonArg);
    void FromJson(string paramsJsonArg, string dataJsonArg);
  }
}
