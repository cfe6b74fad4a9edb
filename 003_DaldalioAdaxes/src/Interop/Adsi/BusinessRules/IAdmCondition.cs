using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// The base of the conditions of business rules, reports and other configuration objects.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmCondition
    {
        /// <summary>
        /// A short text naming what the condition checks.
        /// </summary>
        string WhatIsChecked { get; }

        string GetDescription([In] string objectName);

        string GetDescriptionXml([In] string objectName);
    }
}
