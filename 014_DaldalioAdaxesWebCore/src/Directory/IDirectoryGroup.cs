/*
 * Extends a directory object with group membership: the membership type and rules, asynchronous
 * add and remove, rule-based updates run now or on a schedule, and the members to copy to another
 * object.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.MembershipRules;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using GroupMembershipType = Daldalio.Adaxes.Web.Core.Directory.Dto.GroupMembershipType;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public interface IDirectoryGroup : IDirectoryObject
    {
        GroupMembershipType MembershipType { get; set; }

        MembershipRuleDto[] MembershipRules { get; set; }

        Task<OperationResult> AddMemberAsync(IDirectoryObject member);

        Task<OperationResult> RemoveMemberAsync(IDirectoryObject member);

        void UpdateMembershipNow();

        UpdateRuleBasedMembersStatusDto GetUpdateMembersStatus();

        Guid[] GetGroupMembersToCopy(IDirectoryObject destination);

        /// <returns>Copy of internal state</returns>
        RecurrencePatternDto GetUpdateSchedule(TimeZoneInfo timeZone = null);
        /// <summary>
        /// GetUpdateSchedule hands back a copy, so edits to that pattern apply only after they are
        /// passed in here.
        /// </summary>
        void SetUpdateSchedule(RecurrencePatternDto value, TimeZoneInfo timeZone = null);
    }
}
