/*
 * Holds Web UI actions by integer position and enumerates them through a non-generic IEnumerator.
 * Create builds an action of a given type.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    [ComVisible(true)]
    [Guid("4A67C154-6D60-587A-B97B-CD3775533B68")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIActionCollection
    {
        IEnumerator GetEnumerator();

        int Count { get; }

        /// <summary>
        /// Takes the base action interface, so any derived action type fits.
        /// </summary>
        void Add(IAdmWebUIAction actionArg);

        void Clear();

        IAdmWebUIAction GetItem(int indexArg);

        void Remove(int indexArg);

        IAdmWebUIAction Create(ADM_WEBUI_ACTION_TYPE_ENUM typeArg);
    }
}
