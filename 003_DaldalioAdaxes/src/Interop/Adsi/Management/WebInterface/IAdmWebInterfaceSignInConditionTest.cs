/*
 * Tests whether a Web interface sign-in condition, given by its identifier string, is met,
 * returning true or false.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebInterface
{
    [ComVisible(true)]
    [Guid("A8262AF0-57D6-54D3-A68C-60E33D89029C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebInterfaceSignInConditionTest
    {
        bool IsConditionMet(string conditionIdArg);
    }
}
