/*
 * How membership is nested: Direct (0, the default), Indirect or Primary.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership
{
	public enum MembershipNestingType
	{
		Direct,
		Indirect,
		Primary
	}
}
