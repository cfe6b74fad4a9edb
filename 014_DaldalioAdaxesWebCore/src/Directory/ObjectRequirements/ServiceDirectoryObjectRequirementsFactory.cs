/*
 * Builds object-selection requirements from the Adaxes service: allowed domains, a default domain,
 * and default and per-domain criteria. Create maps each supported selection target to a service
 * target, passes the request's object type and key paths to the service factory, and converts the
 * result to a DTO. Before conversion, every criteria from the service goes through a modifier
 * chosen per request. The default modifier ANDs in the request's merged criteria. The modifier for
 * specific criteria settings splits the settings by object type and combines them with the service
 * criteria type by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Api;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements
{
    using Criteria = Daldalio.Adaxes.Directory.Criteria;
    [ServiceRegistration(typeof(IDirectoryObjectRequirementsFactory))]
    public class ServiceDirectoryObjectRequirementsFactory : DirectoryObjectRequirementsFactory
    {
        private readonly IAdaxesService adaxesService;


        public ServiceDirectoryObjectRequirementsFactory(IAdaxesService adaxesService, ICriteriaUtils criteriaUtils)
            : base(criteriaUtils)
        {
            ExceptionHelper.ThrowIfNull(adaxesService, "adaxesService");
            this.adaxesService = adaxesService;
        }


        public override DirectoryObjectRequirementsDto Create(GetDirectoryObjectRequirementsRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, "request");

            // Each selection target maps one-to-one to a service requirements target; only
            // PropertyValue takes its own path with extra parameters.
            switch (request.Target)
            {
                case SelectDirectoryObjectTarget.PropertyValue:
                    return GetObjectRequirementsForPropertyValue(request);

                case SelectDirectoryObjectTarget.Members:
                    return GetObjectRequirements(DirectoryObjectRequirementsTarget.GroupMembers, request);

                case SelectDirectoryObjectTarget.MemberOf:
                    return GetObjectRequirements(DirectoryObjectRequirementsTarget.GroupMemberOf, request);

                case SelectDirectoryObjectTarget.ExchangeDeliveryOptionsForwardTo:
                    return GetObjectRequirements(DirectoryObjectRequirementsTarget.ExchangeDeliveryOptionsForwardTo, request);

                case SelectDirectoryObjectTarget.ExchangeDeliveryRestrictionsSender:
                    return GetObjectRequirements(DirectoryObjectRequirementsTarget.ExchangeDeliveryRestrictionsSenders, request);

                case SelectDirectoryObjectTarget.ExchangeCalendarPermissions:
                    return GetObjectRequirements(DirectoryObjectRequirementsTarget.ExchangeCalendarPermissions, request);

                case SelectDirectoryObjectTarget.ExchangeDelegationSendAs:
                    return GetObjectRequirements(DirectoryObjectRequirementsTarget.ExchangeDelegationSendAs, request);

                case SelectDirectoryObjectTarget.ExchangeDelegationSendOnBehalf:
                    return GetObjectRequirements(DirectoryObjectRequirementsTarget.ExchangeDelegationSendOnBehalf, request);

                case SelectDirectoryObjectTarget.ExchangeDelegationMailboxRights:
                    return GetObjectRequirements(DirectoryObjectRequirementsTarget.ExchangeDelegationMailboxRights, request);

                case SelectDirectoryObjectTarget.ExchangeMessageApprovalModerator:
                    return GetObjectRequirements(DirectoryObjectRequirementsTarget.ExchangeMessageApprovalModerator, request);

                case SelectDirectoryObjectTarget.ExchangeMessageApprovalSender:
                    return GetObjectRequirements(DirectoryObjectRequirementsTarget.ExchangeMessageApprovalSender, request);

                case SelectDirectoryObjectTarget.ExchangeBookingDelegates:
                    return GetObjectRequirements(DirectoryObjectRequirementsTarget.ExchangeBookingDelegates, request);

                case SelectDirectoryObjectTarget.ExchangeBookingDelegatesPolicyUsers:
                    return GetObjectRequirements(DirectoryObjectRequirementsTarget.ExchangeBookingDelegatesPolicyUsers, request);
            }

            // Targets without a case get null, not an empty requirements object.
            return null;
        }


        public DirectoryObjectRequirementsDto GetObjectRequirementsForPropertyValue(GetDirectoryObjectRequirementsRequest request)
        {
            AdmDirectoryObjectRequirementsArgs args = new AdmDirectoryObjectRequirementsArgs();
            args.Target = DirectoryObjectRequirementsTarget.PropertyValue;
            args.ObjectType = request.ObjectType;
            // Keys become ADS paths; a null or empty key list sends null, not an empty array.
            args.ObjectPaths = request.Keys.IsNullOrEmpty()
                ? null
                : request.Keys.Select(k => k.ToAdsPath()).ToArray();

            // Property-value requirements need additional data; without this check the optional
            // lookups below would return defaults silently.
            if (request.AdditionalData == null)
                throw new InvalidRequestException();

            // propertyName is read as optional and then checked here, so a missing name and an
            // empty name fail the same way.
            string propertyName = GetAdditionalDataParameter<string>(request, "propertyName");
            if (string.IsNullOrEmpty(propertyName))
                throw new InvalidRequestException();

            args.SetParameter("propertyName", propertyName);

            // groupType is optional; an absent value yields the enum's default, and None is never
            // forwarded to the service.
            AzureADGroupType groupType = GetAdditionalDataParameter<AzureADGroupType>(request, "groupType");
            if (groupType != AzureADGroupType.None)
                args.SetParameter("groupType", groupType);

            // The service factory is fetched on each call, and its result is cast to the concrete
            // requirements type so that domains and criteria can be read.
            AdmDirectoryObjectRequirements requirements = (AdmDirectoryObjectRequirements)adaxesService.GetDirectoryObjectRequirementsFactory().Create(args);

            // Missing settings or Default mode use the plain AND merge of request criteria and
            // settings. Any other mode needs settings to be present, which this branch guarantees,
            // and combines them type by type.
            if (request.CriteriaSettings == null || request.CriteriaSettings.Mode == CriteriaSettingsMode.Default)
                return CreateRequirementsDto(requirements, new DefaultCriteriaModifier(this, request));
            else
                return CreateRequirementsDto(requirements, new SpecificCriteriaSettingsCriteriaModifier(this, request));
        }

        /// <summary>
        /// Unlike the property-value path, no parameters are set and the default modifier is always
        /// used, so criteria settings are never split by type here.
        /// </summary>
        private DirectoryObjectRequirementsDto GetObjectRequirements(DirectoryObjectRequirementsTarget target, GetDirectoryObjectRequirementsRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, "request");

            IAdmDirectoryObjectRequirementsFactory factory = adaxesService.GetDirectoryObjectRequirementsFactory();

            AdmDirectoryObjectRequirementsArgs args = new AdmDirectoryObjectRequirementsArgs();
            args.Target = target;
            args.ObjectType = request.ObjectType;
            args.ObjectPaths = request.Keys.IsNullOrEmpty()
                ? null
                : request.Keys.Select(k => k.ToAdsPath()).ToArray();

            AdmDirectoryObjectRequirements requirements = (AdmDirectoryObjectRequirements)factory.Create(args);
            return CreateRequirementsDto(requirements, new DefaultCriteriaModifier(this, request));
        }


        /// <summary>
        /// The same modifier is applied to the default criteria and to each domain's criteria, so
        /// every domain gets the same request restrictions.
        /// </summary>
        private static DirectoryObjectRequirementsDto CreateRequirementsDto(AdmDirectoryObjectRequirements requirements, CriteriaModifier criteriaModifier)
        {
            DirectoryObjectRequirementsDto result = new DirectoryObjectRequirementsDto();
            result.DefaultDomain = requirements.DefaultDomain;
            // A null domain list stays null; an empty one is turned into null below.
            result.AllowedDomains = requirements.AllowedDomains?.ToArray();
            // The modifier may return null, and then the DTO carries no default criteria.
            result.DefaultCriteria = criteriaModifier.ModifyCriteria(requirements.DefaultCriteria)?.ToDto();

            // DomainCriteria must be non-null; the list is pre-sized to its count.
            List<DomainCriteriaDto> domainCriteriaList = new List<DomainCriteriaDto>(requirements.DomainCriteria.Count);
            foreach (KeyValuePair<string, Criteria.Criteria> kv in requirements.DomainCriteria)
            {
                Criteria.Criteria criteria = criteriaModifier.ModifyCriteria(kv.Value);
                // The domain is kept even when its modified criteria is null, so every domain from
                // the service appears in the result.
                domainCriteriaList.Add(new DomainCriteriaDto()
                {
                    Domain = kv.Key,
                    Criteria = criteria?.ToDto()
                });
            }
            result.DomainCriteria = domainCriteriaList.ToArray();

            // Empty allowed domains are reported as null, so callers see one form for "no domain
            // list".
            if (result.AllowedDomains != null && result.AllowedDomains.Length == 0)
                result.AllowedDomains = null;

            return result;
        }


        /// <summary>
        /// Base for the two strategies that rewrite each service criteria before it is returned;
        /// the owner reference lets them reach the factory's protected helpers.
        /// </summary>
        private abstract class CriteriaModifier
        {
            protected ServiceDirectoryObjectRequirementsFactory Owner { get; }


            protected CriteriaModifier(ServiceDirectoryObjectRequirementsFactory owner)
            {
                Owner = owner;
            }


            public abstract Criteria.Criteria ModifyCriteria(Criteria.Criteria criteria);
        }


        private class DefaultCriteriaModifier : CriteriaModifier
        {
            private readonly Criteria.Criteria criteriaToMerge;


            public DefaultCriteriaModifier(ServiceDirectoryObjectRequirementsFactory owner, GetDirectoryObjectRequirementsRequest request) : base(owner)
            {
                // Merged once per request, and the same result is applied to every criteria the
                // service returns.
                criteriaToMerge = Owner.MergeCriteriaWithSettings(request.Criteria, request.CriteriaSettings);
            }


            public override Criteria.Criteria ModifyCriteria(Criteria.Criteria criteria)
            {
                // With nothing to merge, the service criteria passes through unchanged, even when
                // it is null.
                if (criteriaToMerge == null)
                {
                    return criteria;
                }

                if (criteria == null)
                {
                    return criteriaToMerge;
                }

                // Objects must satisfy both the service criteria and the request's merged
                // criteria.
                return criteria.MergeWith(criteriaToMerge, LogicalOperator.And);
            }
        }

        private class SpecificCriteriaSettingsCriteriaModifier : CriteriaModifier
        {
            private readonly Criteria.Criteria criteriaFromSettings;
            private readonly Criteria.Criteria additionalCriteria;


            public SpecificCriteriaSettingsCriteriaModifier(ServiceDirectoryObjectRequirementsFactory owner, GetDirectoryObjectRequirementsRequest request) : base(owner)
            {
                // Settings criteria are always built here, because this modifier is used only when
                // settings are present in a non-default mode; request criteria are optional and
                // stay null when absent.
                criteriaFromSettings = Owner.CriteriaUtils.ToCriteria(request.CriteriaSettings);
                if (request.Criteria != null)
                {
                    additionalCriteria = new Criteria.Criteria();
                    additionalCriteria.FromDto(request.Criteria);
                }
            }

            public override Criteria.Criteria ModifyCriteria(Criteria.Criteria criteria)
            {
                if (criteria == null)
                {
                    // Without service criteria, the result is the settings ANDed with any request
                    // criteria.
                    return criteriaFromSettings.MergeWith(additionalCriteria, LogicalOperator.And);
                }

                Criteria.Criteria matchingCriteria = null;
                Criteria.Criteria nonMatchingCriteria = null;

                // Sorts the settings' object types by whether the service criteria also covers
                // them. Matching types will be ANDed with the service criteria, and the rest are
                // kept as separate alternatives.
                foreach (string ot in criteriaFromSettings.ObjectTypes)
                {
                    if (criteria[ot] != null)
                    {
                        if (matchingCriteria == null)
                        {
                            matchingCriteria = new Criteria.Criteria();
                        }

                        matchingCriteria.AddType(ot, criteriaFromSettings[ot]);
                    }
                    else
                    {
                        if (nonMatchingCriteria == null)
                        {
                            nonMatchingCriteria = new Criteria.Criteria();
                        }

                        nonMatchingCriteria.AddType(ot, criteriaFromSettings[ot]);
                    }
                }

                // When no settings type overlaps the service criteria, the service criteria is
                // dropped and the settings rule alone, together with any request criteria.
                if (matchingCriteria == null)
                {
                    return criteriaFromSettings.MergeWith(additionalCriteria, LogicalOperator.And);
                }

                // Example: settings cover user and group, and the service covers user only. The
                // result is (service AND settings[user]) OR settings[group], then ANDed with the
                // request criteria.
                var result = criteria.MergeWith(matchingCriteria, LogicalOperator.And);
            
                if (nonMatchingCriteria != null)
                {
                    result = result.MergeWith(nonMatchingCriteria, LogicalOperator.Or);
                }

                if (additionalCriteria != null)
                {
                    result = result.MergeWith(additionalCriteria, LogicalOperator.And);
                }
            
                return result;
            }
        }
    }
}
