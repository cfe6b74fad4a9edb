/*
 * Adapts a directory group for the web layer. Rule-based membership settings go through the
 * IAdmGroup2 view of the adaptee, which GetIAdmGroup2 requests on each access: membership type,
 * rules, update schedule, update status and an immediate update. Adding and removing members run
 * through ExecuteTaskSafe with a GUID-based path to the member. The member list for copying a
 * group comes from the IAdmCopyGroupOps view.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.MembershipRules;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using GroupMembershipType = Daldalio.Adaxes.Web.Core.Directory.Dto.GroupMembershipType;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory;

/// <summary>
/// Represents a wrapper for the <see cref="IAdmGroup"/> interface.
/// </summary>
[ServiceRegistration(typeof(IDirectoryGroup))]
public class DirectoryGroup : DirectoryObject<IAdmGroup>, IDirectoryGroup
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DirectoryGroup"/> class.
    /// </summary>
    /// <param name="admTop">The wrapped object.</param>
    /// <param name="context">The context.</param>
    public DirectoryGroup(Interop.Adsi.IAdmTop admTop,
        AdmTopAdapterContext context)
        : base(admTop, context)
    {
    }

    #region IDirectoryGroup

    /// <inheritdoc />
    public GroupMembershipType MembershipType
    {
        // Both directions are plain enum casts, so the web enum and the interop enum must keep
        // matching numeric values.
        get { return (GroupMembershipType)GetIAdmGroup2().MembershipType; }
        set { GetIAdmGroup2().MembershipType = (ADM_GROUPMEMBERSHIPTYPE_ENUM)value; }
    }

    /// <inheritdoc />
    public MembershipRuleDto[] MembershipRules
    {
        get { return GetIAdmGroup2().MembershipRules.ToDto(); }
        set
        {
            // Read-modify-write: the current rule collection is fetched, updated from the DTOs,
            // and assigned back through the setter so the group receives the changed collection.
            IAdmGroup2 group = GetIAdmGroup2();

            var membershipRules = group.MembershipRules;
            membershipRules.FromDto(value);
            group.MembershipRules = membershipRules;
        }
    }

    /// <inheritdoc />
    public RecurrencePatternDto GetUpdateSchedule(TimeZoneInfo timeZone)
    {
        // The caller's time zone goes to the converter both here and in SetUpdateSchedule.
        return Context.AdsiConvert.FromAdmRecurrencePattern(GetIAdmGroup2().MembershipUpdateSchedule,
            timeZone);
    }

    /// <inheritdoc />
    public void SetUpdateSchedule(RecurrencePatternDto value, TimeZoneInfo timeZone)
    {
        GetIAdmGroup2().MembershipUpdateSchedule = Context.AdsiConvert.ToAdmRecurrencePattern(value, timeZone);
    }

    /// <inheritdoc />
    public Task<OperationResult> AddMemberAsync(IDirectoryObject member)
    {
        if (member == null) throw new ArgumentNullException(nameof(member));

        // The member is addressed by its object GUID rather than by name or location.
        var memberPath = new AdsPath(member.GetObjectGuid());

        // The path string is built before the task starts. The label names the IADsGroup method
        // for tracing.
        Task<OperationResult> operation = ExecuteTaskSafe(() => Adaptee.Add(memberPath.ToString()),
            nameof(IADsGroup) + "." + nameof(IADsGroup.Add));

        return operation;
    }

    /// <inheritdoc />
    public Task<OperationResult> RemoveMemberAsync(IDirectoryObject member)
    {
        if (member == null) throw new ArgumentNullException(nameof(member));

        var memberPath = new AdsPath(member.GetObjectGuid());

        // Mirrors AddMemberAsync, using the same GUID-based path.
        Task<OperationResult> operation = ExecuteTaskSafe(() => Adaptee.Remove(memberPath.ToString()),
            nameof(IADsGroup) + "." + nameof(IADsGroup.Remove));

        return operation;
    }

    /// <inheritdoc />
    public void UpdateMembershipNow()
    {
        GetIAdmGroup2().UpdateMembershipNow();
    }

    /// <inheritdoc />
    public UpdateRuleBasedMembersStatusDto GetUpdateMembersStatus()
    {
        // Running and EntraIdSyncRequired are always copied; the last update time is copied only
        // when it is set.
        var status = GetIAdmGroup2().UpdateStatus;
        var result = new UpdateRuleBasedMembersStatusDto()
        {
            Running = status.Updating,
            EntraIdSyncRequired = status.EntraIdSyncRequired
        };

        // DateTime.MinValue marks a group with no recorded update; LastUpdateTime is then not set.
        if (status.LastUpdateDateUtc != DateTime.MinValue)
        {
            result.LastUpdateTime = status.LastUpdateDateUtc;
        }

        return result;
    }

    public Guid[] GetGroupMembersToCopy(IDirectoryObject destination)
    {
        ArgumentNullException.ThrowIfNull(destination);

        Context.Logger.Trace(LogStrings.EnterMethodTemplate,
            nameof(IAdmCopyGroupOps) + "." + nameof(IAdmCopyGroupOps.GetGroupMembersToCopy));
        try
        {
            // destination must expose its raw IAdmTop, or InvalidCastException is thrown. The
            // COMException handler below does not catch it.
            var rawDestination = ((IRawAdapteeProvider<Interop.Adsi.IAdmTop>)destination).Adaptee;
            Guid[] result = GetAdapteeAs<IAdmCopyGroupOps>().GetGroupMembersToCopy(rawDestination);
            Context.Logger.Trace(LogStrings.ExitMethodTemplate,
                nameof(IAdmCopyGroupOps) + "." + nameof(IAdmCopyGroupOps.GetGroupMembersToCopy));

            return result;
        }
        catch (COMException e)
        {
            // Only COM errors are traced and normalized here; other exceptions pass through
            // without the exit trace.
            Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate,
                nameof(IAdmCopyGroupOps) + "." + nameof(IAdmCopyGroupOps.GetGroupMembersToCopy), e);
            throw Context.AdsiConvert.NormalizeException(e);
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Requests the IAdmGroup2 view on each call; nothing is cached in this class.
    /// </summary>
    private IAdmGroup2 GetIAdmGroup2()
    {
        return GetAdapteeAs<IAdmGroup2>();
    }

    #endregion
}
