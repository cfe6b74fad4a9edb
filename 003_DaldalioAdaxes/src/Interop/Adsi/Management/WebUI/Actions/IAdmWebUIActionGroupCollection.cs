/*
 * Holds Web UI action groups by integer position and enumerates them through a non-generic
 * IEnumerator. Create takes no arguments.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    [ComVisible(true)]
    [Guid("A1AAD274-CFB3-5B2F-B359-DD80196ACDE3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIActionGroupCollection
    {
        IEnumerator GetEnumerator();

        int Count { get; }

        /// <summary>
        /// Accepts any object, while GetItem and Create are typed to IAdmWebUIActionGroup.
        /// </summary>
        void Add(object item);

        void Clear();

        IAdmWebUIActionGroup GetItem(int indexArg);

        void Remove(int indexArg);

        IAdmWebUIActionGroup Create();
    }
}
