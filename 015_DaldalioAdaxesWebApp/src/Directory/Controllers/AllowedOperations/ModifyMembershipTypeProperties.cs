/*
 * Immutable set of four permission flags for editing membership settings: membership type,
 * membership rules, the update schedule and running an update now. Each flag is only read after
 * construction.
 */
namespace Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations
{
  public class ModifyMembershipTypeProperties
  {
    private readonly bool isMembershipTypeAllowed;
    private readonly bool isMembershipRulesAllowed;
    private readonly bool isMembershipUpdateScheduleAllowed;
    private readonly bool isMembershipUpdateNowAllowed;

    /// <summary>
    /// All four parameters are bools, so swapping two of them still compiles. Keep the order: type,
    /// rules, schedule, update now.
    /// </summary>
    public ModifyMembershipTypeProperties(
      bool isMembershipTypeAllowed,
      bool isMembershipRulesAllowed,
      bool isMembershipUpdateScheduleAllowed,
      bool isMembershipUpdateNowAllowed)
    {
      this.isMembershipTypeAllowed = isMembershipTypeAllowed;
      this.isMembershipRulesAllowed = isMembershipRulesAllowed;
      this.isMembershipUpdateScheduleAllowed = isMembershipUpdateScheduleAllowed;
      this.isMembershipUpdateNowAllowed = isMembershipUpdateNowAllowed;
    }

    public bool IsMembershipTypeAllowed
    {
      get { return isMembershipTypeAllowed; }
    }
    public bool IsMembershipRulesAllowed
    {
      get { return isMembershipRulesAllowed; }
    }
    public bool IsMembershipUpdateScheduleAllowed
    {
      get { return isMembershipUpdateScheduleAllowed; }
    }
    public bool IsMembershipUpdateNowAllowed
    {
      get { return isMembershipUpdateNowAllowed; }
    }
  }
}
