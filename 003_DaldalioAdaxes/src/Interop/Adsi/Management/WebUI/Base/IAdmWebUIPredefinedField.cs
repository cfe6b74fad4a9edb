/*
 * Couples a property name with an array of ADSI property values from the Cache namespace.
 */
using Daldalio.Adaxes.Interop.Adsi.Cache;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    [ComVisible(true)]
    [Guid("4E2FA147-EE88-5AC6-9E4F-C7735CE768EB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIPredefinedField
    {
        string PropertyName { get; set; }

        /// <summary>
        /// An array, so one name may carry several values.
        /// </summary>
        IADsPropertyValue[] Values { get; set; }
    }
}
