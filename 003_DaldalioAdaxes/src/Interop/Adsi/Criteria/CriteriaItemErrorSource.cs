/*
 * Identifies which part of a criteria item an error refers to, numbered 0 to 3.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Criteria {
    public enum CriteriaItemErrorSource {
        Property = 0, 
        Operator = 1, 
        Value = 2, 
        LdapFilter = 3, }
}
