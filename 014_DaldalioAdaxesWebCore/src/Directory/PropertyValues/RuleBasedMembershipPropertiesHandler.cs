/*
 * Serves the group properties adm-GroupMembershipType, adm-GroupMembershipRulesXml and
 * adm-GroupMembershipUpdateScheduleXml from the group object itself and passes every other
 * property on to the next handler in the chain. Each method first takes its own keys out of the
 * incoming set or dictionary, calls Next with the rest, and then reads or writes the group through
 * IDirectoryGroup. Update schedules are read and written using the client time zone from
 * IClientTimeZone.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.MembershipRules;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using GroupMembershipType = Daldalio.Adaxes.Web.Core.Directory.Dto.GroupMembershipType;

namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues
{
    [ServiceRegistration]
    public class RuleBasedMembershipPropertiesHandler : DirectoryPropertyValueHandler
    {
        private readonly IClientTimeZone timeZone;

        public RuleBasedMembershipPropertiesHandler(IDirectoryPropertyValueHandler next, IClientTimeZone timeZone)
            : base(next)
        {
            this.timeZone = timeZone;
        }

        public async override Task<GetPropertyValuesResultDto> GetValuesAsync(IDirectoryObject obj, ISet<string> properties)
        {
            ArgumentNullException.ThrowIfNull(obj, nameof(obj));
            ArgumentNullException.ThrowIfNull(properties, nameof(properties));

            // Remove changes the caller's set, so Next never sees these keys; each flag records
            // whether its key was present.
            bool fetchManagementType = properties.Remove("adm-GroupMembershipType");
            bool fetchManagementRules = properties.Remove("adm-GroupMembershipRulesXml");
            bool fetchUpdateSchedule = properties.Remove("adm-GroupMembershipUpdateScheduleXml");

            GetPropertyValuesResultDto result = await Next.GetValuesAsync(obj, properties);

            // The group is touched only when at least one of the three membership properties was
            // asked for.
            if (fetchManagementType || fetchManagementRules || fetchUpdateSchedule)
            {
                IDirectoryGroup dirGroup = obj.As<IDirectoryGroup>();
                GroupMembershipType membershipType = dirGroup.MembershipType;

                if (fetchManagementType)
                {
                    result.Values.Add("adm-GroupMembershipType", [(int)membershipType]);
                }

                // Rules and schedule are returned only for rule-based groups; for any other type
                // their keys are absent from the result even when requested.
                if (membershipType == GroupMembershipType.RuleBased)
                {
                    if (fetchManagementRules)
                    {
                        MembershipRuleDto[] rules = dirGroup.MembershipRules;
                        result.Values.Add("adm-GroupMembershipRulesXml", [new MembershipRulesValueDto { Rules = rules }]);
                    }

                    if (fetchUpdateSchedule)
                    {
                        // The client time zone is passed here, and SetModifications passes the
                        // same zone when the schedule is written back.
                        RecurrencePatternDto schedule = dirGroup.GetUpdateSchedule(timeZone.Get());
                        result.Values.Add("adm-GroupMembershipUpdateScheduleXml", [schedule]);
                    }
                }
            }

            return result;
        }

        public override void SetModifications(IDictionary<string, DirectoryPropertyModificationDto> modifications, IDirectoryObject obj)
        {
            ArgumentNullException.ThrowIfNull(modifications, nameof(modifications));
            ArgumentNullException.ThrowIfNull(obj, nameof(obj));

            // Taking the keys out before Next runs keeps the other handlers from applying them as
            // ordinary attributes.
            modifications.Remove("adm-GroupMembershipType", out DirectoryPropertyModificationDto membershipTypeProp);
            modifications.Remove("adm-GroupMembershipRulesXml", out DirectoryPropertyModificationDto rulesProp);
            modifications.Remove("adm-GroupMembershipUpdateScheduleXml", out DirectoryPropertyModificationDto updateScheduleProp);

            Next.SetModifications(modifications, obj);

            // Nothing more to do when none of the three keys was sent.
            if (membershipTypeProp is null && rulesProp is null && updateScheduleProp is null)
                return;

            IDirectoryGroup dirGroup = obj.As<IDirectoryGroup>();
            bool updateMembershipValues = false;

            if (membershipTypeProp is not null)
            {
                // The integer value is cast to GroupMembershipType; switching a group to RuleBased
                // asks for an immediate membership update.
                GroupMembershipType membershipType = (GroupMembershipType)ExtractSingleValueToReplace<int>(membershipTypeProp);
                dirGroup.MembershipType = membershipType;
                if (membershipType == GroupMembershipType.RuleBased)
                {
                    updateMembershipValues = true;
                }
            }

            if (rulesProp is not null)
            {
                // New rules always ask for an update, whatever the group's current type.
                dirGroup.MembershipRules = ExtractSingleValueToReplace<MembershipRulesValueDto>(rulesProp).Rules;
                updateMembershipValues = true;
            }

            if (updateScheduleProp is not null)
            {
                dirGroup.SetUpdateSchedule(ExtractSingleValueToReplace<RecurrencePatternDto>(updateScheduleProp), timeZone.Get());
            }

            // A schedule change alone does not add adm-GroupMembershipUpdateNow; for example,
            // sending only a new schedule stores it without recomputing members.
            if (updateMembershipValues)
            {
                dirGroup.PutModifications([new DirectoryPropertyModificationDto("adm-GroupMembershipUpdateNow", true)]);
            }
        }
    }
}
