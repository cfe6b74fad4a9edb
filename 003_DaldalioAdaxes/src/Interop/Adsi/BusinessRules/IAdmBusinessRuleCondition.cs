using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// The directory object that stores a condition of a business rule.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmBusinessRuleCondition : IAdmTop, IADs
    {
        /// <summary>
        /// Returns the condition stored in the object.
        /// </summary>
        IAdmCondition GetCondition();

        /// <summary>
        /// Stores the condition in the object; the change is written on SetInfo.
        /// </summary>
        void SetCondition(IAdmCondition condition);
    }
}
