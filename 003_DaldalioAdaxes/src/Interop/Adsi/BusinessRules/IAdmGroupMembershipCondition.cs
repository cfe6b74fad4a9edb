using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Group membership condition interface
    /// </summary>
    [CLSCompliant(false)]
    [ComVisible(true)]
    [Guid("0A8B67D7-D163-4c14-9373-429A6B48A7FE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmGroupMembershipCondition : IAdmCondition
    {
        /// <summary>
        /// «Is/isn't» operator
        /// </summary>
        ADM_ISOPERATOR_ENUM IsOperator { get; set; }

        /// <summary>
        /// IADsGroup object
        /// </summary>
        IADsGroup Group { get; set; }

        /// <summary>
        /// Whether only direct members should be checked
        /// </summary>
        bool CheckDirectMembersOnly { get; set; }
    }
}
