/*
 * Kinds of group membership rule, with explicit values 0 to 4.
 */
namespace Daldalio.Adaxes.Models.Directory.MembershipRules
{
	public enum MembershipRuleType
	{
		Query = 0,
		Container = 1,
		Group = 2,
		Specific = 3,
		Owner = 4,
	}
}
