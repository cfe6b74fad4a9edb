/*
 * Declares the dual COM contract through which callers count, create, append, clear, enumerate and
 * read by position the rules of the automatic selection.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection
{
    /// <summary>
    /// Ordered collection of the rules of the automatic Web interface selection.
    /// </summary>
    [ComVisible(true)]
    [Guid("B29A24F0-BD78-5BB3-A8D2-80C5F747F356")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInTargetWebUISelectionRulesCollection : System.Collections.IEnumerable
    {
        int Count { get; }

        /// <summary>
        /// Returns a new rule object; in this contract it is Add, not Create, that puts a rule into
        /// the list.
        /// </summary>
        IAdmWebUISignInTargetWebUISelectionRule Create();

        void Add(IAdmWebUISignInTargetWebUISelectionRule itemArg);

        void Clear();

        IAdmWebUISignInTargetWebUISelectionRule GetItem(int indexArg);
    }
}
