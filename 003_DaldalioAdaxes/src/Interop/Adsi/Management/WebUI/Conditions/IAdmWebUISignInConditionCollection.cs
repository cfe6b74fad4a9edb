/*
 * Sign-in condition collection with enumeration, count, add, clear, index get and remove, plus a
 * factory keyed by condition type.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions
{
    /// <summary>
    /// Web interface sign-in condition collection.
    /// </summary>
    [ComVisible(true)]
    [Guid("EEF09E8D-A05C-5C3B-98E8-5A6B8D27D2B0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInConditionCollection
    {
        IEnumerator GetEnumerator();

        int Count { get; }

        void Add(IAdmWebUISignInCondition itemArg);

        void Clear();

        IAdmWebUISignInCondition GetItem(int indexArg);

        void Remove(int indexArg);

        /// <summary>
        /// The type argument picks which derived condition comes back; callers cast the result to
        /// that interface to reach its members.
        /// </summary>
        IAdmWebUISignInCondition Create(ADM_WEBUI_CONDITIONTYPE_ENUM conditionTypeArg);
    }
}
