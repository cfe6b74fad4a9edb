/*
 * Two fixed flags for the rule-based membership view: whether to display the updated time and
 * whether a manual update trigger is allowed.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
public class RuleBasedMembershipSettings
{
	readonly bool isDisplayUpdatedTime;
	readonly bool isAllowTriggeringUpdateManually;

	/// <summary>
	/// Both flags are independent and stored as given.
	/// </summary>
	public RuleBasedMembershipSettings(bool isDisplayUpdatedTime, bool isAllowTriggeringUpdateManually)
	{
		this.isDisplayUpdatedTime = isDisplayUpdatedTime;
		this.isAllowTriggeringUpdateManually = isAllowTriggeringUpdateManually;
	}

	public bool IsDisplayUpdatedTime
	{
		get { return isDisplayUpdatedTime; }
	}

	public bool IsAllowTriggeringUpdateManually
	{
		get { return isAllowTriggeringUpdateManually; }
	}
}
}
