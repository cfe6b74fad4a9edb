/*
 * Works out what a web-interface action's object picker may offer: which domains can be browsed
 * and which search criteria target objects must match. Create answers only requests whose target
 * is ObjectForActionRequirements and returns null for the rest. The allowed domains are computed
 * first and stored in the result; the criteria step then reads that list back, because per-domain
 * criteria are built only for those domains. Actions whose filter depends on a domain's Exchange
 * setup get one criteria per domain plus a void default. Every other action gets one default
 * criteria, ANDed with the criteria the request itself carries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Api;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Common.Directory.ObjectRequirements
{
    [ServiceRegistration(typeof (IDirectoryObjectRequirementsFactory))]
    public class ActionDirectoryObjectRequirementsFactory : DirectoryObjectRequirementsFactory
    {
        /// <summary>
        /// Keys the client uses in the request's additional data. Every action path reads
        /// actionType; the other keys are read only by the actions that need them.
        /// </summary>
        public const string ParameterActionType = "actionType";
        public const string ParameterObjectType = "objectType";
        public const string ParameterRecipientType = "recipientType";
        public const string ParameterMoveMailboxMode = "moveMailboxMode";
        public const string ParameterCommandId = "commandId";
        public const string ParameterMailboxType = "mailboxType";

        /// <summary>
        /// Resolves object type names to schema classes, whose forests and directory type limit the
        /// allowed domains.
        /// </summary>
        private readonly IDirectorySchemaOps schemaOps;
        /// <summary>
        /// Source of the managed-domain list. Every domain query here comes from this object,
        /// including the per-domain criteria loop.
        /// </summary>
        private readonly IManagedDomainsUtils domainsUtils;
        /// <summary>
        /// Used only to reach the custom command container when an action runs a custom command.
        /// </summary>
        private readonly IDirectoryObjectProvider objectProvider;


        /// <summary>
        /// Each dependency is checked for null before any field is set, so a missing service fails
        /// at construction rather than on the first request. criteriaUtils goes straight to the
        /// base class.
        /// </summary>
        public ActionDirectoryObjectRequirementsFactory(IDirectorySchemaOps schemaOps,
            IManagedDomainsUtils domainsUtils, IDirectoryObjectProvider objectProvider, ICriteriaUtils criteriaUtils)
            : base(criteriaUtils)
        {
            ExceptionHelper.ThrowIfNull(schemaOps, "schemaOps");
            ExceptionHelper.ThrowIfNull(domainsUtils, "domainsUtils");
            ExceptionHelper.ThrowIfNull(objectProvider, "objectProvider");

            this.schemaOps = schemaOps;
            this.domainsUtils = domainsUtils;
            this.objectProvider = objectProvider;
        }


        /// <summary>
        /// The request must be non-null. For any other target this factory produces no requirements
        /// and returns null instead of throwing.
        /// </summary>
        public override DirectoryObjectRequirementsDto Create(GetDirectoryObjectRequirementsRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, "request");

            if (request.Target == SelectDirectoryObjectTarget.ObjectForActionRequirements)
            {
                return CreateObjectForActionRequirements(request);
            }


            return null;
        }

        /// <summary>
        /// The order matters: AllowedDomains must be set before SetObjectForActionCriteria runs,
        /// because SetCriteriaForDomains uses it to pick the domains that get their own criteria.
        /// </summary>
        private DirectoryObjectRequirementsDto CreateObjectForActionRequirements(
            GetDirectoryObjectRequirementsRequest request)
        {
            var result = new DirectoryObjectRequirementsDto
            {
                AllowedDomains = GetAllowedDomains(request)
            };

            SetObjectForActionCriteria(request, result);

            return result;
        }

        #region Allowed domains

        /// <summary>
        /// A null result means "no domain restriction"; any array, even an empty one, limits the
        /// picker to the names it holds. For example, CreateObject with objectType "user" looks up
        /// the schema class and keeps the domains whose forest that class applies to. If the class
        /// lookup returns null, the All branch yields null, so every domain is allowed.
        /// </summary>
        private string[] GetAllowedDomains(GetDirectoryObjectRequirementsRequest request)
        {
            var actionType = GetAdditionalDataParameter<ActionType>(request,
                ParameterActionType, true);

            switch (actionType)
            {
                case ActionType.CreateObject:
                case ActionType.CopyObject:
                case ActionType.AddAssociatedObject:
                {
                    var objectType = GetAdditionalDataParameter<string>(request, ParameterObjectType, true);

                    if (string.IsNullOrEmpty(objectType))
                    {
                        // An action that creates, copies or associates objects has no meaning
                        // without an object type, so a missing or empty value rejects the request.
                        throw new InvalidRequestException();
                    }

                    var objectClass = schemaOps.GetObjectClass(objectType, true);

                    if (objectClass != null)
                    {
                        return GetAllowedDomains(objectClass);
                    }

                    return GetAllowedDomains(DirectoryTypes.All);
                }

                // Calendar editing and unlocking are limited to Active Directory domains.
                case ActionType.EditCalendarProperties:
                case ActionType.UnlockAccount:
                {
                    return GetAllowedDomains(DirectoryTypes.ActiveDirectory);
                }

                // Only domains whose Exchange organization types include on-premises can host a
                // newly created mailbox here.
                case ActionType.CreateMailbox:
                {
                    return GetDomainsWithExchange(ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ON_PREMISE);
                }

                case ActionType.MoveMailbox:
                {
                    // The flags are ORed into one mask. A domain qualifies when its available
                    // types share the online or the on-premises flag with that mask, so a domain
                    // offering only hybrid is skipped.
                    return GetDomainsWithExchange(ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONLINE |
                                                  ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ON_PREMISE);
                }

                case ActionType.EditExchangeRecipient:
                {
                    var recipientType = GetAdditionalDataParameter<ExchangePropertiesRecipientType>(
                        request, ParameterRecipientType, true);

                    return GetDomainsForEditExchangeProperties(recipientType);
                }

                case ActionType.CustomCommand:
                {
                    // The command is resolved from its id in the request. An id that cannot be
                    // parsed throws InvalidRequestException before any domain lookup.
                    var command = GetCustomCommand(request);

                    return GetDomainsForCustomCommand(command);
                }
                
                case ActionType.ConvertMailboxType:
                {
                    const ADM_EXCHANGE_ORGTYPE_ENUM organizationType =
                        ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONLINE |
                        ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_HYBRID |
                        ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ON_PREMISE;

                    return GetDomainsWithExchange(organizationType);
                }

                // Actions not listed above get no restriction, because the All overload returns
                // null.
                default:
                    return GetAllowedDomains(DirectoryTypes.All);
            }
        }

        /// <summary>
        /// Domains of every directory type are read, then filtered by the forest each one belongs
        /// to. The result can be an empty array, which still means "no domains", unlike null.
        /// </summary>
        private string[] GetAllowedDomains(ObjectClass objectClass)
        {
            var result = domainsUtils.GetDomains(DirectoryTypes.All, true)
                .Where(domain => objectClass.IsApplicableFor(domain.ForestName))
                .Select(domain => domain.Name).ToArray();

            return result;
        }

        /// <summary>
        /// DirectoryTypes.All short-circuits to null, the "unrestricted" marker the callers rely
        /// on. Any other type lists the names of the managed domains of that type.
        /// </summary>
        private string[] GetAllowedDomains(DirectoryTypes directoryType)
        {
            if (directoryType == DirectoryTypes.All)
            {
                return null;
            }

            var result = domainsUtils.GetDomains(directoryType, true).Select(domain => domain.Name).ToArray();

            return result;
        }

        /// <summary>
        /// A domain must pass two tests. It must offer at least one requested Exchange organization
        /// type, and its DomainType must share a bit with directoryType; the enums are cast to int
        /// because the two are different enum types. The result is always an array, possibly empty,
        /// never null, so these actions are always restricted even when every domain qualifies.
        /// </summary>
        private string[] GetDomainsWithExchange(ADM_EXCHANGE_ORGTYPE_ENUM organizationType,
            DirectoryTypes directoryType = DirectoryTypes.All)
        {
            var domains = domainsUtils.GetDomains(DirectoryTypes.All, true);
            // Capacity is the domain count, the most names the loop can add.
            var names = new List<string>(domains.Count);

            foreach (var domain in domains)
            {
                if ((domain.AvailableExchangeOrganizationTypes & organizationType) ==
                    ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NO_EXCHANGE)
                {
                    continue;
                }

                if (((int)domain.DomainType & (int)directoryType) != 0)
                {
                    names.Add(domain.Name);
                }
            }

            return names.ToArray();
        }

        /// <summary>
        /// Maps the recipient kind being edited to the Exchange organization types a domain must
        /// offer. Only mail-enabled contacts also narrow the directory type, to Active Directory.
        /// Any recipient kind not named in the switch needs on-premises or hybrid Exchange.
        /// </summary>
        private string[] GetDomainsForEditExchangeProperties(ExchangePropertiesRecipientType recipientType)
        {
            ADM_EXCHANGE_ORGTYPE_ENUM requiredtRecipientTypes;
            var directoryType = DirectoryTypes.All;

            switch (recipientType)
            {
                case ExchangePropertiesRecipientType.MailUser:
                    requiredtRecipientTypes = ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONLINE |
                                              ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_HYBRID |
                                              ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ON_PREMISE;

                    break;

                case ExchangePropertiesRecipientType.LinkedMailbox:
                    requiredtRecipientTypes = ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ON_PREMISE;

                    break;

                case ExchangePropertiesRecipientType.MailEnabledContact:
                    requiredtRecipientTypes = ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ON_PREMISE |
                                              ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_HYBRID;

                    directoryType = DirectoryTypes.ActiveDirectory;


                    break;

                default:
                    requiredtRecipientTypes = ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ON_PREMISE |
                                              ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_HYBRID;

                    break;
            }

            return GetDomainsWithExchange(requiredtRecipientTypes, directoryType);
        }

        /// <summary>
        /// An object type unknown to the schema leaves domains unrestricted. A known type limits
        /// them to its class's directory type; that becomes null, meaning unrestricted, when the
        /// type is All.
        /// </summary>
        private string[] GetDomainsForCustomCommand(ICustomCommand command)
        {
            var objectClass = schemaOps.GetObjectClass(command.ObjectType, false);

            return objectClass == null
                ? GetAllowedDomains(DirectoryTypes.All)
                : GetAllowedDomains(objectClass.DirectoryType);
        }

        #endregion

        #region ObjectForAction criteria

        /// <summary>
        /// The action type is read again rather than passed in, so both steps go through
        /// GetAdditionalDataParameter. The request criteria are first merged with the request's
        /// criteria settings. Most cases build a base criteria that SetDefaultCriteria ANDs with
        /// those request criteria. EditExchangeRecipient, MoveMailbox and ConvertMailboxType
        /// instead build criteria per allowed domain.
        /// </summary>
        private void SetObjectForActionCriteria(GetDirectoryObjectRequirementsRequest request,
            DirectoryObjectRequirementsDto result)
        {
            var actionType = GetAdditionalDataParameter<ActionType>(request,
                ParameterActionType, true);

            var requestCriteria = MergeCriteriaWithSettings(request.Criteria, request.CriteriaSettings);

            switch (actionType)
            {
                case ActionType.CreateObject:
                case ActionType.CopyObject:
                case ActionType.AddAssociatedObject:
                    {
                        // Same validation as in GetAllowedDomains; both steps must reject an empty
                        // type, because either may be the first to see it.
                        var objectType = GetAdditionalDataParameter<string>(request, ParameterObjectType, true);

                        if (string.IsNullOrEmpty(objectType))
                        {
                            throw new InvalidRequestException();
                        }

                        // Objects of the requested type only.
                        var criteria = new Criteria().AddType(objectType);

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                case ActionType.AdjustRoomCapacity:
                    {
                        // Both user objects and room mailbox objects are offered.
                        var criteria = new Criteria().AddType("user").AddType("adm-RoomMailbox");

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                case ActionType.EditCalendarProperties:
                    {
                        var criteria = new Criteria().AddType("User");

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                case ActionType.EnableAccount:
                    {
                        // True shows disabled accounts, the ones that can be enabled; false in the
                        // next case shows enabled ones.
                        var criteria = CreateEnabledDisableAccountActionCriteria(true);

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                case ActionType.DisableAccount:
                    {
                        var criteria = CreateEnabledDisableAccountActionCriteria(false);

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                case ActionType.UnlockAccount:
                    {
                        // Users whose lockout search attribute is true, so only locked accounts
                        // can be picked for unlocking.
                        var criteria = Criteria.Create("adm-SearchAttrLockout", new[] { true }, "user");

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                case ActionType.EditMovePermission:
                    {
                        // "*" covers every object type. Only objects whose deny-move attribute is
                        // false are offered.
                        var criteria = Criteria.Create("adm-SearchAttrDenyMove", false, "*");

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                case ActionType.AddMember:
                case ActionType.RemoveMember:
                {
                    var criteria = CreateCriteriaForAddRemoveMember();

                    SetDefaultCriteria(criteria, requestCriteria, result);

                    break;
                }

                case ActionType.AssociateWithManager:
                    {
                        var criteria = new Criteria().AddTypes(new[] { "group" });

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                case ActionType.EditDeletePermission:
                    {
                        var criteria = Criteria.Create("adm-SearchAttrDenyDelete", false, "*");

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                case ActionType.CreateMailbox:
                    {
                        var criteria = CreateCriteriaForCreateMailbox();

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                case ActionType.EditExchangeRecipient:
                    {
                        var recipientType =
                            GetAdditionalDataParameter<ExchangePropertiesRecipientType>(request,
                                ParameterRecipientType,
                                true);

                        // The criteria depend on each domain's Exchange setup, so a factory lambda
                        // runs once per domain. The recipient type and request criteria are
                        // captured from this call.
                        SetCriteriaForDomains(
                            domain =>
                                CreateCriteriaForExchangeRecipient(recipientType,
                                    domain,
                                    requestCriteria), result);

                        break;
                    }

                case ActionType.MoveMailbox:
                    {
                        // The mode decides whether the archive condition is added for every
                        // domain.
                        var mode = GetAdditionalDataParameter<MoveMailboxMode>(request,
                            ParameterMoveMailboxMode, false);

                        SetCriteriaForDomains(
                            domain =>
                                CreateCriteriaForMoveMailbox(mode, domain, requestCriteria), result);

                        break;
                    }

                case ActionType.EditNotificationPermission:
                    {
                        var criteria = new Criteria().AddTypes(new[] { "user" });

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                case ActionType.AddAlias:
                    {
                        var criteria = new Criteria().AddTypes(new[] { "user", "contact" });

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                case ActionType.CustomCommand:
                    {
                        var command = GetCustomCommand(request);

                        var criteria = CreateCriteriaForCustomCommand(command);

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                case ActionType.ConvertMailboxType:
                    {
                        // Read with the last argument false, like moveMailboxMode; each domain
                        // gets criteria for the target mailbox type.
                        var mailboxType = GetAdditionalDataParameter<ADM_MAILBOXTYPEFORCONVERSION_ENUM>(request, ParameterMailboxType, false);

                        SetCriteriaForDomains(
                            domain => CreateCriteriaConvertMailbox(mailboxType, domain, requestCriteria), result);

                        break;
                    }

                case ActionType.DisconnectMailbox:
                    {
                        var criteria = new Criteria().AddTypes(new[] { "user" });

                        SetDefaultCriteria(criteria, requestCriteria, result);

                        break;
                    }

                default:
                {
                    // No base criteria: the default is the request's own criteria, or null when it
                    // has none.
                    SetDefaultCriteria(null, requestCriteria, result);

                    break;
                }
            }
        }

        /// <summary>
        /// The listed types are offered with no condition. Groups are offered only when their group
        /// type search attribute is not "microsoft 365".
        /// </summary>
        private static Criteria CreateCriteriaForAddRemoveMember()
        {
            var criteria = new Criteria();

            criteria.AddTypes(new[]
                {
                    "user", "contact", "computer", "adm-RoomMailbox", "adm-EquipmentMailbox", "adm-LinkedMailbox"
                })
                .AddType("group", SimpleCriteriaItem.CreateNotEqual("adm-SearchAttrGroupType", "microsoft 365"));
            
            return criteria;
        }

        /// <summary>
        /// Each object type gets its own clone of the condition, so no two types share one mutable
        /// item. The last type takes the original, since nothing else holds it. For example,
        /// passing true yields five type entries, each matching adm-SearchAttrAccountDisabled equal
        /// to true.
        /// </summary>
        private static Criteria CreateEnabledDisableAccountActionCriteria(bool disabledStatusToDisplay)
        {
            var item = new SimpleCriteriaItem
            {
                Property = "adm-SearchAttrAccountDisabled",
                Operator = "eq",
                Values = { disabledStatusToDisplay }
            };

            var criteria = new Criteria()
                .AddType("user", item.Clone())
                .AddType("adm-LinkedMailbox", item.Clone())
                .AddType("adm-RoomMailbox", item.Clone())
                .AddType("adm-EquipmentMailbox", item.Clone())
                .AddType("computer", item);

            return criteria;
        }

        /// <summary>
        /// Users must be enabled and also not yet recipients: no mailbox type and not mail-enabled.
        /// Both conditions are ANDed, so a disabled or mail-enabled user is not offered.
        /// </summary>
        private static Criteria CreateCriteriaForCreateMailbox()
        {
            var criteria = new Criteria();

            criteria.AddType("user", new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And,

                Items =
                {
                    SimpleCriteriaItem.CreateEqual("adm-SearchAttrAccountDisabled", false),
                    CreateNotRecipientItem()
                }
            });

            return criteria;
        }

        /// <summary>
        /// Domains come from the allowed list computed earlier, or from all managed domains when
        /// that list is null (unrestricted). The DomainCriteria array keeps that domain order, one
        /// entry per domain. The default becomes a void criteria, so filtering rests on the
        /// per-domain entries.
        /// </summary>
        private void SetCriteriaForDomains(Func<ManagedDomainDto, CriteriaDto> criteriaFactory,
            DirectoryObjectRequirementsDto result)
        {
            IList<ManagedDomainDto> domains;

            if (result.AllowedDomains == null)
            {
                domains = domainsUtils.GetDomains(DirectoryTypes.All, true);
            }
            else
            {
                domains = domainsUtils.GetDomains(result.AllowedDomains);
            }

            result.DomainCriteria = new DomainCriteriaDto[domains.Count];

            for (var i = 0; i < domains.Count; i++)
            {
                var domain = domains[i];

                result.DomainCriteria[i] = new DomainCriteriaDto
                {
                    Domain = domain.Name,
                    Criteria = criteriaFactory(domain)
                };
            }

            result.DefaultCriteria = Criteria.CreateVoid().ToDto();
        }

        /// <summary>
        /// A domain without Exchange gets a void criteria. Otherwise the recipient kind selects the
        /// object filter, which is then ANDed with the request criteria. A recipient kind missing
        /// from the switch throws ArgumentOutOfRangeException, so a new enum value must be handled
        /// here and in GetDomainsForEditExchangeProperties.
        /// </summary>
        private static CriteriaDto CreateCriteriaForExchangeRecipient(
            ExchangePropertiesRecipientType recipientType,
            ManagedDomainDto domain,
            Criteria requestCriteria)
        {
            if (domain.AvailableExchangeOrganizationTypes == ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NO_EXCHANGE)
            {
                return Criteria.CreateVoid().ToDto();
            }

            Criteria criteria;

            switch (recipientType)
            {
                case ExchangePropertiesRecipientType.MailUser:
                    // Mail users are matched through the mailbox type value "user", with the same
                    // hybrid and online rules used for shared mailboxes.
                    criteria = CreateCriteriaForMailboxType(domain, "user");

                    break;

                case ExchangePropertiesRecipientType.MailEnabledUser:
                    criteria = CreateCriteriaForMailEnabled(domain, "user");

                    break;

                case ExchangePropertiesRecipientType.MailEnabledContact:
                    criteria = CreateCriteriaForMailEnabled(domain, "contact");

                    break;

                case ExchangePropertiesRecipientType.MailEnabledGroup:
                    criteria = CreateCriteriaForMailEnabled(domain, "group");

                    break;

                case ExchangePropertiesRecipientType.MailEnabledUserContact:
                    // Both user and contact entries are built in one call through the params
                    // array.
                    criteria = CreateCriteriaForMailEnabled(domain, "user", "contact");

                    break;

                case ExchangePropertiesRecipientType.RoomMailbox:
                    criteria = new Criteria().AddType("adm-RoomMailbox");

                    break;

                case ExchangePropertiesRecipientType.EquipmentMailbox:
                    criteria = new Criteria().AddType("adm-EquipmentMailbox");

                    break;
                
                case ExchangePropertiesRecipientType.SharedMailbox:
                    criteria = CreateCriteriaForMailboxType(domain, "shared");

                    break;
                
                case ExchangePropertiesRecipientType.LinkedMailbox:
                    criteria = new Criteria().AddType("adm-LinkedMailbox");

                    break;

                default:
                    throw new ArgumentOutOfRangeException("recipientType", recipientType, null);
            }

            return MergeCriteria(criteria, requestCriteria);
        }
        
        /// <summary>
        /// Shared targets reuse the shared-mailbox recipient filter. LDS domains reuse the
        /// mail-user filter. In other domains, linked mailboxes are always offered. Users are
        /// offered when they hold a user mailbox, or, unless the domain's organization types equal
        /// exactly on-premises, when they are not yet recipients. A domain with both on-premises
        /// and hybrid therefore takes the broader branch.
        /// </summary>
        private static CriteriaDto CreateCriteriaConvertMailbox(ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType, ManagedDomainDto domain, Criteria requestCriteria)
        {
            if (mailboxType == ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED)
            {
                return CreateCriteriaForExchangeRecipient(ExchangePropertiesRecipientType.SharedMailbox, domain, requestCriteria);
            }

            if (domain.DomainType == DirectoryType.LDS)
            {
                return CreateCriteriaForExchangeRecipient(ExchangePropertiesRecipientType.MailUser, domain, requestCriteria);
            }

            var criteria = new Criteria();
            criteria.AddType("adm-LinkedMailbox");

            if (domain.AvailableExchangeOrganizationTypes == ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ON_PREMISE)
            {
                criteria.AddType("user", SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailboxType", "user"));
            }
            else
            {
                criteria.AddType("user", new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.Or,
                    Items =
                    {
                        SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailboxType", "user"),
                        CreateNotRecipientItem()
                    }
                });
            }

            return MergeCriteria(criteria, requestCriteria);
        }

        /// <summary>
        /// In LDS domains, any object type whose mailbox type matches is accepted. Elsewhere, a
        /// domain with the hybrid or online flag also accepts users that are not yet recipients.
        /// For example, a domain offering online Exchange with mailboxType "shared" yields users
        /// that are shared mailboxes, or users with mailbox type none that are not mail-enabled. A
        /// pure on-premises domain yields only user objects whose mailbox type equals the given
        /// value.
        /// </summary>
        private static Criteria CreateCriteriaForMailboxType(ManagedDomainDto domain, string mailboxType)
        {
            if (domain.DomainType == DirectoryType.LDS)
            {
                return Criteria.Create("adm-SearchAttrMailboxType", mailboxType, "*");
            }

            var isHybrid =
                (domain.AvailableExchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_HYBRID) >
                0;
            var isOnline =
                (domain.AvailableExchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONLINE) > 0;

            if (isHybrid || isOnline)
            {
                return new Criteria(new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.Or,
                    Items =
                    {
                        SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailboxType", mailboxType),
                        CreateNotRecipientItem()
                    }
                }, "user");
            }

            return Criteria.Create("adm-SearchAttrMailboxType", mailboxType, "user");
        }

        /// <summary>
        /// Outside hybrid domains, and in every LDS domain, each requested type simply needs the
        /// mail-enabled attribute to equal true. In a hybrid domain, users instead need mailbox
        /// type "none", and contacts and groups use a CreateEmpty("mail", false) condition. Type
        /// names are compared ignoring case, so "User" takes the user branch. Any other type is
        /// added with no condition.
        /// </summary>
        private static Criteria CreateCriteriaForMailEnabled(ManagedDomainDto domain, params string[] objectTypes)
        {
            var item = SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailEnabled", true);

            if (domain.DomainType == DirectoryType.LDS)
            {
                return CreateCriteria(objectTypes, item);
            }
            
            var isHybrid =
                (domain.AvailableExchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_HYBRID) >
                0;

            if (!isHybrid)
            {
                return CreateCriteria(objectTypes, item);
            }

            var criteria = new Criteria();

            foreach (var objectType in objectTypes)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "user"))
                {
                    criteria.AddType(objectType, SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailboxType", "none"));
                    continue;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "contact"))
                {
                    criteria.AddType(objectType, SimpleCriteriaItem.CreateEmpty("mail", false));
                    continue;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "group"))
                {
                    criteria.AddType(objectType, SimpleCriteriaItem.CreateEmpty("mail", false));
                    continue;
                }

                criteria.AddType(objectType);
            }

            return criteria;
        }

        private static CriteriaDto CreateCriteriaForMoveMailbox(MoveMailboxMode mode,
            ManagedDomainDto domain,
            Criteria requestCriteria)
        {
            // Both tests use != 0 on the masked flags, so a domain with both online and
            // on-premises sets both to true.
            var isOnline =
                (domain.AvailableExchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONLINE) !=
                0;
            var isOnPremise =
                (domain.AvailableExchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ON_PREMISE) !=
                0;
            var isArchiveMode = mode == MoveMailboxMode.MoveToArchive;

            // A domain with neither online nor on-premises Exchange can offer nothing to move.
            if (!isOnline && !isOnPremise)
            {
                return Criteria.CreateVoid().ToDto();
            }

            // Every candidate must have mailbox type "local". In archive mode an
            // msExchArchiveDatabaseLink condition built by CreateEmpty with false is ANDed in.
            var commonCriteriaItem = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And,
                Items = { SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailboxType", "local") }
            };

            if (isArchiveMode)
            {
                commonCriteriaItem.Add(SimpleCriteriaItem.CreateEmpty("msExchArchiveDatabaseLink", false));
            }

            Criteria commonCriteria;
            // With online Exchange, the criteria holds two type entries: users that are not
            // recipients, and "*" objects meeting the common condition. Without online Exchange,
            // only the common condition on "*" is used.
            if (isOnline)
            {
                commonCriteria = new Criteria();
                commonCriteria.AddType("user", CreateNotRecipientItem());
                commonCriteria.AddType("*", commonCriteriaItem);
            }
            else
            {
                commonCriteria = new Criteria(commonCriteriaItem, "*");
            }

            return MergeCriteria(commonCriteria, requestCriteria);
        }

        /// <summary>
        /// The command's own object type is always added; an additional type is added only when it
        /// is non-empty, so a command can offer one or two types.
        /// </summary>
        private static Criteria CreateCriteriaForCustomCommand(ICustomCommand command)
        {
            var criteria = new Criteria();

            criteria.AddType(command.ObjectType);

            var additionalObjectType = command.AdditionalObjectType;
            
            if (!string.IsNullOrEmpty(additionalObjectType))
            {
                criteria.AddType(additionalObjectType);
            }

            return criteria;
        }

        /// <summary>
        /// Each type gets a separate clone of the same condition. This matches the cloning in
        /// CreateEnabledDisableAccountActionCriteria, where no two types share one item instance.
        /// </summary>
        private static Criteria CreateCriteria(string[] objectTypes, CriteriaItem item)
        {
            var criteria = new Criteria();

            foreach (var objectType in objectTypes)
            {
                criteria.AddType(objectType, item.Clone());
            }

            return criteria;
        }

        /// <summary>
        /// A "not a recipient" object has mailbox type "none" and mail-enabled false. Both must
        /// hold, and a new instance is built on each call, so callers can nest it freely.
        /// </summary>
        private static CompoundCriteriaItem CreateNotRecipientItem()
        {
            return new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And,
                Items =
                {
                    SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailboxType", "none"),
                    SimpleCriteriaItem.CreateEqual("adm-SearchAttrMailEnabled", false)
                }
            };
        }

        private static void SetDefaultCriteria(Criteria criteria, Criteria requestCriteria,
            DirectoryObjectRequirementsDto result)
        {
            result.DefaultCriteria = MergeCriteria(criteria, requestCriteria);
        }

        /// <summary>
        /// With no base criteria, the request criteria pass through alone, or null when there are
        /// none. Otherwise the base and request criteria are joined with AND, so the request can
        /// narrow the action's filter but never widen it.
        /// </summary>
        private static CriteriaDto MergeCriteria(Criteria criteria, Criteria requestCriteria)
        {
            if (criteria == null)
            {
                return requestCriteria == null ? null : requestCriteria.ToDto();
            }

            return criteria.MergeWith(requestCriteria, LogicalOperator.And).ToDto();
        }

        private ICustomCommand GetCustomCommand(GetDirectoryObjectRequirementsRequest request)
        {
            // The command id arrives as a string in the additional data and must parse as a Guid.
            var stringCommandId = GetAdditionalDataParameter<string>(request, ParameterCommandId, true);

            Guid commandId;
            try
            {
                commandId = new Guid(stringCommandId);
            }
            catch (Exception ex)
            {
                // A parse failure becomes InvalidRequestException with the original message. Note
                // that it passes the parse exception's inner exception, not the parse exception
                // itself.
                throw new InvalidRequestException(ex.Message, ex.InnerException);
            }

            // Commands are looked up by id in the well-known command container, with the second
            // argument false.
            return objectProvider.GetWellKnownObjectFast(WellKnownDirectoryObject.CommandContainer).As<ICustomCommandContainer>().GetCustomCommand(commandId, false);
        }

        #endregion
    }
}
