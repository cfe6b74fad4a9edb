/*
 * Each membership rule subclass returns one of these values from its Type property.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits.MembershipRule
{
    public enum BusinessUnitMembershipType
    {
        Query,
        Container,
        Group,
        Specific,
        Owner
    }
}
