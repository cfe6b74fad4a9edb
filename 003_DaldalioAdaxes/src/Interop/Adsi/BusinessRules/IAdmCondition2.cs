using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmCondition2 : IAdmCondition
    {
        /// <summary>
        /// The names of the object properties the condition reads.
        /// </summary>
        string[] InvolvedProperties { get; }

        /// <summary>
        /// When true, the condition reads property values from the local cache only, without
        /// consulting the directory.
        /// </summary>
        bool UsePropertyCacheOnly { get; set; }
    }
}
