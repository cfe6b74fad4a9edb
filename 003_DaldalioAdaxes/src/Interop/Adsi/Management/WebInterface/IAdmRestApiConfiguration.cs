using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebInterface
{
    /// <summary>
    /// .NET object mapping of "adm-RestApiClientApp" Adsi Object.
    /// </summary>
    [ComVisible(true)]
    [Guid("87F432C3-0049-57D0-A7DD-414E0B75333F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmRestApiConfiguration
    {
        string ToJson(string paramsJsonArg);

        void FromJson(string paramsJsonArg, string dataJsonArg);
    }
}
