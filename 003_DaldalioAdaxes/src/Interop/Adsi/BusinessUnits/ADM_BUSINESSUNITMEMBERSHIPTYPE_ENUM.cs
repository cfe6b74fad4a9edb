/*
 * Numbers the five kinds of business-unit membership rule from 0 to 4.
 * IAdmBusinessUnitMembershipRules.Create takes these values and
 * IAdmBusinessUnitMembershipRule.Type returns them. They cross COM as integers, so renumbering
 * breaks existing callers.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessUnits
{
    using System.Runtime.InteropServices;

    #region Распечатанные перечисления
    [ComVisible(true)]
    public enum ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM
    {
        ADM_BUSINESSUNITMEMBERSHIPTYPE_QUERY      = 0, 
        ADM_BUSINESSUNITMEMBERSHIPTYPE_CONTAINER  = 1, 
        ADM_BUSINESSUNITMEMBERSHIPTYPE_GROUP      = 2, 
        ADM_BUSINESSUNITMEMBERSHIPTYPE_SPECIFIC   = 3, 
        ADM_BUSINESSUNITMEMBERSHIPTYPE_OWNER      = 4, 
    }
    #endregion

}
