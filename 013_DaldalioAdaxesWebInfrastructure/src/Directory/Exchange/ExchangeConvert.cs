/*
 * Converts Exchange recipient data between the Adaxes ADSI interop objects and the web layer's
 * DTOs, in both directions. Reading goes through ConvertMailParameters, which switches on the
 * parameters type to a mailbox, contact, group or resource-mailbox reader and then fills the
 * properties that every recipient type shares on the same DTO. Writing goes through
 * ModifyMailParameters in the same order and writes only the DTO fields that carry a value, so
 * absent fields keep what the directory holds. Mailbox features go through a small converter
 * hierarchy created per feature type, and reference lists are rebuilt by
 * ModifyObjectReferenceCollection, which keeps the well-known security principals that the readers
 * hide from the DTOs. The injected IAdsiConvert turns kilobyte values into ADSI size objects, and
 * the IAdaxesService supplies the service context used to resolve display names and referenced
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Adsi;
using IAdaxesService = Daldalio.Adaxes.Web.Core.Common.IAdaxesService;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using IAdsiConvert = Daldalio.Adaxes.Web.Infrastructure.Utils.IAdsiConvert;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;
using System.Linq;
using System.Text.RegularExpressions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Exchange
{
    [ServiceRegistration(typeof(IExchangeConvert))]
    public partial class ExchangeConvert : IExchangeConvert
    {
        /// <summary>
        /// Turns nullable kilobyte counts into ADSI size values when quotas, archive limits and
        /// message size limits are written; the archive feature converter reaches it through its
        /// back reference to this instance.
        /// </summary>
        private readonly IAdsiConvert adsiConvert;
        /// <summary>
        /// Its ServiceContext is passed to DisplayNameBuilder, GetDisplayName and
        /// GetReferencedObject wherever a name or object info has to be resolved for a DTO.
        /// </summary>
        private readonly IAdaxesService service;

        /// <summary>
        /// Both dependencies are checked here, so the rest of the class uses them without further
        /// null checks.
        /// </summary>
        public ExchangeConvert(IAdsiConvert adsiConvert, IAdaxesService service)
        {
            this.adsiConvert = adsiConvert ?? throw new ArgumentNullException(nameof(adsiConvert));
            this.service = service ?? throw new ArgumentNullException(nameof(service));
        }

        /// <summary>
        /// Builds the DTO subtype that matches the configuration object type, filling type-specific
        /// fields from named directory attributes. Types outside the switch return null, and for
        /// every type that is handled the organization text is set after the switch. The name comes
        /// from GetExchangeConfigurationObjectName, which falls back from DN to GUID to the
        /// reference's unknown id.
        /// </summary>
        public ExchangeConfigurationObjectDto ToExchangeConfigurationObject(IAdmObjectReference objectReference, ExchangeConfigurationObjectType type)
        {
            if (objectReference is null)
            {
                throw new ArgumentNullException(nameof(objectReference));
            }

            ExchangeConfigurationObjectDto resDto;
            string name = GetExchangeConfigurationObjectName(objectReference, type);
            // A reference with no GUID, such as one built from a custom id, yields Guid.Empty, so
            // the DTO constructors never receive a null identifier.
            Guid objectGuid = objectReference.GetObjectGuid() ?? Guid.Empty;
            switch (type)
            {
                case ExchangeConfigurationObjectType.ExpansionServer:
                    // An expansion server DTO takes its Version from the serialNumber attribute of
                    // the referenced object.
                    resDto = new ExpansionServerDto(objectGuid, name)
                    {
                        Version = objectReference.GetPropertyValue<string>("serialNumber"),
                    };
                    break;
                case ExchangeConfigurationObjectType.UMDialPlan:
                    // Digits and PhoneContext come from the numbering-plan and phone-context
                    // attributes; GetPropertyValue is typed, so a missing attribute yields
                    // whatever that call returns for int and string.
                    resDto = new UMDialPlanDto(objectGuid, name)
                    {
                        Digits = objectReference.GetPropertyValue<int>("msExchUMNumberingPlanDigits"),
                        PhoneContext = objectReference.GetPropertyValue<string>("msExchUMPhoneContext")
                    };
                    break;
                case ExchangeConfigurationObjectType.SharingPolicy:
                    // The DefaultPolicy flag here is read from adm-CustomAttributeBoolean1, the
                    // same attribute the ActiveSync mailbox policy case below uses for its own
                    // DefaultPolicy.
                    resDto = new SharingPolicyDto(objectGuid, name)
                        {
                            Domains = objectReference.GetPropertyValue<string>("msExchSharingPolicyDomains"),
                            SharingEnabled = objectReference.GetPropertyValue<bool>("msExchSharingPolicyIsEnabled"),
                            DefaultPolicy = objectReference.GetPropertyValue<bool>("adm-CustomAttributeBoolean1")
                        };
                    break;
                case ExchangeConfigurationObjectType.ActiveSyncMailboxPolicy:
                    // Of the three flags, DefaultPolicy shares adm-CustomAttributeBoolean1 with
                    // sharing policies, while the other two come from custom boolean attributes 2
                    // and 3.
                    resDto = new ActiveSyncMailboxPolicyDto(objectGuid, name)
                    {
                        NonProvisionableDeviceAllowed = objectReference.GetPropertyValue<bool>("adm-CustomAttributeBoolean3"),
                        DevicePasswordRequired = objectReference.GetPropertyValue<bool>("adm-CustomAttributeBoolean2"),
                        DefaultPolicy = objectReference.GetPropertyValue<bool>("adm-CustomAttributeBoolean1")
                    };
                    break;
                case ExchangeConfigurationObjectType.UMMailboxPolicy:
					// The UM mailbox policy is filled through a local variable rather than an
					// object initializer because the dial plan name needs a separate resolution
					// step first.
					var dto =  new UmMailboxPolicyDto(objectGuid, name);

                    // The dial plan link attribute holds a DN; DisplayNameBuilder.GetNameOnly then
                    // reduces it to the plain name that the DTO shows as AssociatedDialPlan.
                    var dialPlanUnassignedDn = objectReference.GetPropertyValue<string>("msExchUMMailboxPolicyDialPlanLink");

                    dto.AssociatedDialPlan = DisplayNameBuilder.GetNameOnly(dialPlanUnassignedDn, service.ServiceContext);
                    dto.DialPlanType = objectReference.GetPropertyValue<int>("msExchUMDialPlanURIType");
                    dto.ExtNumberDigits = objectReference.GetPropertyValue<int>("msExchUMNumberingPlanDigits");
                    dto.MinPinLength = objectReference.GetPropertyValue<int>("msExchUMPinPolicyMinPasswordLength");

                    resDto = dto;
                    break;
                case ExchangeConfigurationObjectType.AddressBookPolicy:
                case ExchangeConfigurationObjectType.OwaMailboxPolicy:
                case ExchangeConfigurationObjectType.RoleAssignmentPolicy:
				case ExchangeConfigurationObjectType.RetentionPolicy:
                    // These four policy kinds carry no extra fields, so they share the plain
                    // ExchangePolicyDto with only GUID, name and, after the switch, organization.
                    resDto = new ExchangePolicyDto(objectGuid, name);
                    break;
                default:
                    // Returning here skips the Organization assignment, so callers get null rather
                    // than a partly filled DTO for unsupported types.
                    return null;
            }

            // Set once after the switch so that every DTO built above gets the organization text
            // from adm-CustomAttributeText1.
            resDto.Organization = objectReference.GetPropertyValue<string>("adm-CustomAttributeText1");

            return resDto;
        }

        /// <summary>
        /// Resolves the name in order of preference: the DN reduced to its name part, then the GUID
        /// in "D" format such as "0f8fad5b-d9cb-469f-a165-70867728950e", then the reference's
        /// unknown id. For expansion servers that unknown id is parsed as a legacy DN and only its
        /// server part is returned.
        /// </summary>
        private string GetExchangeConfigurationObjectName(IAdmObjectReference reference, ExchangeConfigurationObjectType type)
        {
            if (reference is null)
            {
                return null;
            }
            // A reference with a DN is named from the DN, so the GUID and unknown-id branches
            // below apply only to references that lack a DN.
            var dn = reference.GetObjectDN();
            if (!string.IsNullOrEmpty(dn))
            {
                return DisplayNameBuilder.GetNameOnly(dn, service.ServiceContext);
            }
            Guid? g = reference.GetObjectGuid();
            if (g != null)
            {
                return g.Value.ToString("D", CultureInfo.InvariantCulture);
            }
            // The interface is converted to the concrete AdmObjectReference because
            // UnknownObjectId is read from that type.
            var r = AdmObjectReference.ToAdmObjectReference(reference);
            if (type == ExchangeConfigurationObjectType.ExpansionServer)
            {
                return ExtractExpansionServerName(r.UnknownObjectId);
            }
            return r.UnknownObjectId;
        }

        /// <summary>
        /// Returns the server component of a legacy DN, or null when the id is empty or
        /// LegacyDNParser cannot parse it; the first two parsed parts are discarded.
        /// </summary>
        private static string ExtractExpansionServerName(string unknownId)
        {
            if (string.IsNullOrEmpty(unknownId) || !LegacyDNParser.TryParse(unknownId, out string _, out string _, out string server))
            {
                return null;
            }
            return server;
        }

        /// <summary>
        /// Dispatches on ParametersType and casts the interop object to the matching specific
        /// interface before reading it. The context is passed to the mailbox, group and resource
        /// readers because they resolve configuration objects by name; contacts have none. The
        /// result DTO has exactly one of AsMailbox, AsContact, AsGroup or AsResource filled.
        /// </summary>
        public ExchangePropertiesDto ConvertMailParameters(IAdmExchangeMailParameters admParameters, IConvertMailParametersContext context)
        {
            if (admParameters is null)
            {
                throw new ArgumentNullException(nameof(admParameters));
            }

            var parameters = new ExchangePropertiesDto();

            // The cast in each case relies on ParametersType matching the runtime interface; a
            // mismatch would fail with InvalidCastException at the cast.
            switch (admParameters.ParametersType)
            {
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX:
                    ConvertFromMailboxAdmParameters(parameters, (IAdmExchangeMailboxParameters)admParameters, context);
                    break;
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT:
                    ConvertFromMailContactAdmParameters(parameters, (IAdmExchangeMailContactParameters)admParameters);
                    break;
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP:
                    ConvertFromMailGroupAdmParameters(parameters, (IAdmExchangeMailGroupParameters)admParameters, context);
                    break;
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX:
                    ConvertFromResourceMailboxAdmParameters(parameters, (IAdmExchangeResourceMailboxParameters)admParameters, context);
                    break;
                default:
                    // An unknown type throws before any common property is read, so no partly
                    // filled DTO escapes.
                    throw new NotSupportedException();
            }

            // Common properties are written onto the same DTO after the type-specific part;
            // ConvertFromMailAdmParameters also reads ParametersType itself to decide how EUM
            // addresses are shown.
            ConvertFromMailAdmParameters(parameters, admParameters);

            return parameters;
        }

        /// <summary>
        /// Applies the type-specific part first and the properties common to all recipients
        /// afterwards, as ConvertMailParameters reads them. A type-specific part that the
        /// modifications do not hold is left unchanged; an unknown parameters type throws.
        /// </summary>
        public void ModifyMailParameters(IAdmExchangeMailParameters admProps, ExchangePropertiesDto modifications)
        {
            // Both arguments are required; a null modifications DTO is rejected instead of being
            // treated as no change.
            if (admProps is null)
            {
                throw new ArgumentNullException(nameof(admProps));
            }

            if (modifications is null)
            {
                throw new ArgumentNullException(nameof(modifications));
            }

            switch (admProps.ParametersType)
            {
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX:
                    // Only the slot that matches the object's own type is looked at; an AsContact
                    // or AsGroup sent for a mailbox, for example, is ignored without error.
                    if (modifications.AsMailbox != null)
                    {
                        ModifyAdmExchangeMailboxParameters((IAdmExchangeMailboxParameters)admProps, modifications);
                    }
                    break;
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT:
                    if (modifications.AsContact != null)
                    {
                        ModifyAdmExchangeMailContactParameters((IAdmExchangeMailContactParameters)admProps, modifications);
                    }
                    break;
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP:
                    if (modifications.AsGroup != null)
                    {
                        ModifyAdmExchangeMailGroupParameters((IAdmExchangeMailGroupParameters)admProps, modifications);
                    }
                    break;
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX:
                    if (modifications.AsResource != null)
                    {
                        ModifyAdmExchangeResourceMailboxParameters((IAdmExchangeResourceMailboxParameters)admProps, modifications);
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }

            ModifyCommonAdmExchangeMailParameters(admProps, modifications);
        }

        /// <summary>
        /// Sizes are converted to kilobytes with GetKBytesSafe. ProhibitSendQuota falls back to
        /// ProhibitSendReceiveQuota when the send quota is missing, IssueWarningQuota stays null
        /// when missing, and Size becomes 0 when missing so it is never null.
        /// </summary>
        public ExchangeMailboxUsageInfo ConvertMailboxUsageInfo(IAdmExchangeMailboxUsageInfo admUsageInfo)
        {
            if (admUsageInfo is null)
            {
                throw new ArgumentNullException(nameof(admUsageInfo));
            }

            var result = new ExchangeMailboxUsageInfo()
            {
                ProhibitSendQuota = admUsageInfo.ProhibitSendQuota?.GetKBytesSafe() ?? admUsageInfo.ProhibitSendReceiveQuota?.GetKBytesSafe(),
                IssueWarningQuota = admUsageInfo.IssueWarningQuota?.GetKBytesSafe(),
                Size = admUsageInfo.Size?.GetKBytesSafe() ?? 0,
                TotalItemCount = admUsageInfo.TotalItemCount,
            };

            // DateTime.MinValue is the interop value for no logon, so in that case LastLogonDate
            // is left at the DTO's default instead of showing year one.
            if (admUsageInfo.LastLogonDate != DateTime.MinValue)
            {
                result.LastLogonDate = admUsageInfo.LastLogonDate;
            }

            return result;
        }

        /// <summary>
        /// Maps the three-valued auto-reply state onto two booleans: Disabled gives Enabled false
        /// and Schedule.Enabled false, Enabled gives true and false, and Scheduled gives true and
        /// true. ModifyAdmAutoReplyConfiguration reverses this mapping. Start and end times go
        /// through ConvertToDateTime, so unset or non-date values come out as null.
        /// </summary>
        public ExchangeAutoReplyValueDto ConvertAutoReply(IAdmExchangeMailboxAutoReplyConfiguration admAutoReplyConfiguration)
        {
            if (admAutoReplyConfiguration is null)
            {
                throw new ArgumentNullException(nameof(admAutoReplyConfiguration));
            }

            // The calendar-blocking, decline and meeting-cancellation settings exist only on the
            // second interface; this is a direct cast, so an object without that interface makes
            // the method throw InvalidCastException.
            var formula = (IAdmExchangeMailboxAutoReplyConfiguration2)admAutoReplyConfiguration;

            return new ExchangeAutoReplyValueDto()
            {
                Enabled = admAutoReplyConfiguration.AutoReplyState != ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_DISABLED,
                Internal = new ExchangeAutoReplyInternalMessageDto
                {
                    Message = admAutoReplyConfiguration.InternalMessage
                },
                External = new ExchangeAutoReplyExternalMessageDto()
                {
                    Audience = admAutoReplyConfiguration.ExternalAudience,
                    Message = admAutoReplyConfiguration.ExternalMessage
                },
                Schedule = new ExchangeAutoReplyScheduleSettingsDto()
                {
                    Enabled = admAutoReplyConfiguration.AutoReplyState == ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_SCHEDULED,
                    Period = new ExchangeAutoReplySchedulePeriodDto
                    {
                        Start = ConvertToDateTime(admAutoReplyConfiguration.StartTime),
                        End = ConvertToDateTime(admAutoReplyConfiguration.EndTime)
                    },
                    BlockCalendar = new ExchangeAutoReplyBlockCalendarDto
                    {
                        Enabled = formula.BlockCalendar,
                        EventTitle = formula.BlockCalendarEventTitle
                    },
                    DeclineInvitations = formula.AutoDeclineNewRequests,
                    CancelMeeting = new ExchangeAutoReplyCancelMeetingsSettingsDto()
                        {
                            Enabled = formula.CancelMeetings,
                            MessageType = formula.CancelMeetingMessageType,
                            Message = formula.CancelMeetingMessage,
                        }
                }
            };
        }

        /// <summary>
        /// Produces two parallel arrays: Objects holds the trustees and Rights holds one entry per
        /// trustee whose ObjectRef is the integer position in Objects. With two permissions, for
        /// example, Rights[1].ObjectRef is 1 and points at Objects[1].
        /// ModifyCalendarPermissionCollection accepts this index form back.
        /// </summary>
        public ExchangeCalendarAccessValueDto ConvertCalendarPermissions(IAdmExchangeCalendarPermissionModificationCollection admCalendarPermissions)
        {
            if (admCalendarPermissions is null)
            {
                throw new ArgumentNullException(nameof(admCalendarPermissions));
            }

            int count = admCalendarPermissions.Count;
            if (count == 0)
            {
                // An empty collection returns a DTO whose arrays keep their default values instead
                // of zero-length arrays.
                return new ExchangeCalendarAccessValueDto();
            }

            var objects = new ExchangeObjectReferenceDto[count];
            var rights = new ExchangeObjectRefWithValueDto<ExchangeCalendarRight>[count];
            for (int i = 0; i < count; i++)
            {
                // The modification operation returned through the out parameter is not needed when
                // reading, so it is discarded.
                var permission = admCalendarPermissions.GetItem(i, out _);
                objects[i] = ConvertFromAdmObjectReference(permission.Trustee);
                // Custom is mapped by name; every other right is cast by numeric value, so the web
                // enum must keep the same numbers as the interop enum for those members.
                rights[i] = new ExchangeObjectRefWithValueDto<ExchangeCalendarRight>
                {
                    ObjectRef = i,
                    Value = permission.AccessRight == ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_CUSTOM ? ExchangeCalendarRight.Custom : (ExchangeCalendarRight)permission.AccessRight
                };
            }

            return new ExchangeCalendarAccessValueDto
            {
                Objects = objects,
                Rights = rights
            };
        }

        /// <summary>
        /// Fills the properties that every recipient type shares. Reference lists go through
        /// ConvertFromAdmObjectReferences, which drops well-known security principals, and custom
        /// attributes are copied for the whole index range the interop collection reports. The
        /// email address policy flag is probed for settability and any failure is reported in the
        /// DTO instead of thrown.
        /// </summary>
        private void ConvertFromMailAdmParameters(ExchangePropertiesDto parameters, IAdmExchangeMailParameters admParameters)
        {
            parameters.ExchangeVersion = admParameters.ExchangeVersion;
            parameters.Alias = admParameters.Alias;
            parameters.SimpleDisplayName = admParameters.SimpleDisplayName;
            parameters.HiddenFromAddressList = admParameters.HiddenFromExchangeAddressList;
            // The stored mail tip may be wrapped in html and body tags; TrimHtmlTagsFromMailTip
            // returns just the inner text, and empty tips become null.
            parameters.MailTip = TrimHtmlTagsFromMailTip(admParameters.MailTip);

            var admCustomAttributes = admParameters.CustomAttributes;

            parameters.CustomAttributes = new Dictionary<int, string>();
            // The range is inclusive at both ends, so MinIndex 1 and MaxIndex 15 would give keys 1
            // through 15, fifteen entries; Dictionary.Add cannot meet a duplicate here because
            // each index is visited once.
            for (int i = admCustomAttributes.MinIndex; i <= admCustomAttributes.MaxIndex; i++)
            {
                parameters.CustomAttributes.Add(i, admCustomAttributes.GetCustomAttribute(i));
            }

            var grantSendOnBehalfTo = admParameters.GrantSendOnBehalfTo;
            parameters.GrantSendOnBehalfTo = new ExchangeDirectoryObjectsValueDto
            {
                Objects = ConvertFromAdmObjectReferences(grantSendOnBehalfTo)
            };

            parameters.MailFlowSettings = ConvertFromAdmMailFlowSettings(admParameters.MailFlowSettings);

            // EUM addresses become UM DTOs only for plain mailboxes; for contacts, groups and
            // resource mailboxes they are shown as custom prefix and address pairs by
            // ConvertFromAdmProxyAddress.
            parameters.EmailAddresses = ConvertFromAdmProxyAddresses(admParameters.EmailAddresses, admParameters.ParametersType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX);
            parameters.EmailAddressPolicyEnabled = admParameters.EmailAddressPolicyEnabled;

            // IsEmailAddressPolicyEnabledSupported and the settability check exist only on the
            // third interface, reached by direct cast.
            var extendedParams = (IAdmExchangeMailParameters3)admParameters;
            parameters.IsEmailAddressPolicyEnabledSupported = extendedParams.IsEmailAddressPolicyEnabledSupported;
            if (parameters.IsEmailAddressPolicyEnabledSupported)
            {
                // EnsureEmailAddressPolicyEnabledCanBeSet signals a blocked change by throwing;
                // the message is stored in SetEmailAddressPolicyEnabledError so reading still
                // succeeds and the client can show why the flag cannot be changed.
                try
                {
                    extendedParams.EnsureEmailAddressPolicyEnabledCanBeSet();
                }
                catch (Exception ex)
                {
                    parameters.SetEmailAddressPolicyEnabledError = ex.Message;
                }
            }
        }

        /// <summary>
        /// Empty input gives null. When the whole string is an html and body wrapper, the inner
        /// text is returned with its surrounding whitespace removed, so " &lt;HTML&gt;&lt;body&gt;
        /// Out today &lt;/body&gt;&lt;/html&gt;" gives "Out today"; any other string is returned
        /// unchanged, tags included.
        /// </summary>
        private static string TrimHtmlTagsFromMailTip(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // The pattern is anchored at both ends, so tags in the middle of a longer tip do not
            // match and that tip is returned as is.
            Match match = TrimMailTipTagsExpression().Match(value);

            if (!match.Success)
            {
                return value;
            }

            return match.Groups[1].Value;
        }

        /// <summary>
        /// Fills AsMailbox with database, quotas, retention, policies and feature states. The same
        /// StorageQuotas object feeds both the quota DTO and the deleted-item retention DTO.
        /// </summary>
        private void ConvertFromMailboxAdmParameters(ExchangePropertiesDto props, IAdmExchangeMailboxParameters admProps, IConvertMailParametersContext context)
        {
            props.AsMailbox = new ExchangeMailboxPropertiesDto();

            props.AsMailbox.StorageDatabase = admProps.StorageDatabase;

            var admStorageQuotas = admProps.StorageQuotas;
            props.AsMailbox.StorageQuotas = ConvertToStorageQuotas(admStorageQuotas);
            props.AsMailbox.DeletedRetention = ConvertToDeletedRetention(admStorageQuotas);

            ConvertFromMailboxPoliciesAdmParameters(props.AsMailbox, admProps, context);

            props.AsMailbox.Features = ConvertFromAdmMailboxFeatures(admProps, context);

            // Linked-mailbox data is read only when the runtime object also implements
            // IAdmExchangeLinkedMailboxInfo; the type pattern avoids a cast exception for other
            // mailboxes.
            if (admProps is IAdmExchangeLinkedMailboxInfo linkedParams)
            {
                // Each linked field is copied only when present, so the DTO keeps its defaults for
                // an ordinary mailbox that implements the interface but has no link.
                if (linkedParams.LinkedMailbox != null)
                {
                    props.AsMailbox.LinkedMailbox = linkedParams.LinkedMailbox.ToDto();
                }
                if (linkedParams.LinkedMailboxTrustedDomains != null)
                {
                    props.AsMailbox.LinkedMailboxTrustedDomains = linkedParams.LinkedMailboxTrustedDomains;
                }
            }
        }

        /// <summary>
        /// Fills AsResource with booking policy and calendar processing settings. Requester lists
        /// go through ConvertFromAdmObjectReferences and so leave out well-known security
        /// principals, and booking window and maximum duration are shown as null when the directory
        /// holds zero.
        /// </summary>
        private void ConvertFromResourceMailboxAdmParameters(
            ExchangePropertiesDto props, IAdmExchangeResourceMailboxParameters admProps, IConvertMailParametersContext context)
        {
            props.AsResource = new ExchangeResourceMailboxPropertiesDto();

            // The policy id is wrapped in NullableValueDto even when ToExchangeConfigObjectId
            // returns null; the write path reads the wrapped id back through Value.
            props.AsResource.AddressBookPolicy =
                new NullableValueDto<ExchangeConfigObjectIdDto>(
                    ToExchangeConfigObjectId(
                        admProps.AddressBookPolicy,
                        ExchangeConfigurationObjectType.AddressBookPolicy,
                        ExchangeConfigObjectIdType.Name,
                        context));

            props.AsResource.StorageDatabase = admProps.StorageDatabase;

            props.AsResource.ResourceCapacity = admProps.ResourceCapacity;

            props.AsResource.ResourceDelegates = new ExchangeDirectoryObjectsValueDto { Objects = ConvertFromAdmObjectReferences(admProps.ResourceDelegates) };
            props.AsResource.ForwardRequestsToDelegates = admProps.ForwardRequestsToDelegates;

            // In-policy requests carry two requester lists with their own modes: Automatic, from
            // the book-from settings, and Manual, from the request-from settings.
            props.AsResource.InPolicyRequests = new ExchangeBookingRequestsValueDto()
            {
                Mode = admProps.InPolicyRequestsProcessingMode,
                Automatic = new ExchangeRequestersValueDto
                {
                    Mode = admProps.InPolicyBookFromMode,
                    Objects = ConvertFromAdmObjectReferences(admProps.InPolicyBookFrom)
                },
                Manual = new ExchangeRequestersValueDto
                {
                    Mode = admProps.InPolicyRequestFromMode,
                    Objects = ConvertFromAdmObjectReferences(admProps.InPolicyRequestFrom)
                }
            };
            props.AsResource.OutPolicyRequests = new ExchangeRequestersValueDto
            {
                Objects = ConvertFromAdmObjectReferences(admProps.OutPolicyRequestFrom),
                Mode = admProps.OutPolicyRequestFromMode
            };
            props.AsResource.AllowRecurringMeetings = admProps.AllowRecurringMeetings;
            props.AsResource.AllowConflicts = admProps.AllowConflicts;
            props.AsResource.ScheduleOnlyDuringWorkHours = admProps.ScheduleOnlyDuringWorkHours;
            props.AsResource.EnforceSchedulingHorizon = admProps.EnforceSchedulingHorizon;

            // Zero is read as not set, so a stored 0 appears as null while a value such as 180
            // passes through; writing null back leaves the directory value untouched rather than
            // writing 0.
            props.AsResource.BookingWindowInDays = admProps.BookingWindowInDays != 0 ? admProps.BookingWindowInDays : null;
            props.AsResource.MaximumDurationInMinutes = admProps.MaximumDurationInMinutes != 0 ? admProps.MaximumDurationInMinutes : null;

            props.AsResource.MeetingOrganizerReply = admProps.MeetingOrganizerReply;
            props.AsResource.SendOrganizerInfoOnRequestDeclined = admProps.SendOrganizerInfoOnRequestDeclined;
            props.AsResource.DeleteAttachments = admProps.DeleteAttachments;
            props.AsResource.DeleteComments = admProps.DeleteComments;
            props.AsResource.DeleteSubject = admProps.DeleteSubject;
            props.AsResource.DeleteNonCalendarItems = admProps.DeleteNonCalendarItems;
            props.AsResource.AddOrganizerToSubject = admProps.AddOrganizerToSubject;
            props.AsResource.RemovePrivateProperty = admProps.RemovePrivateProperty;
            props.AsResource.TentativePendingApproval = admProps.TentativePendingApproval;
        }

        /// <summary>
        /// Fills AsGroup with delivery report flags and the expansion server, resolved by name
        /// through the context.
        /// </summary>
        private void ConvertFromMailGroupAdmParameters(
            ExchangePropertiesDto props, IAdmExchangeMailGroupParameters admProps, IConvertMailParametersContext context)
        {
            props.AsGroup = new ExchangeMailGroupPropertiesDto();

            props.AsGroup.SendOofMessageToOriginator = admProps.SendOofMessageToOriginator;
            props.AsGroup.ReportToManager = admProps.ReportToManager;
            props.AsGroup.ReportToOriginator = admProps.ReportToOriginator;
            // Expansion servers without a GUID have their unknown id parsed as a legacy DN inside
            // ToExchangeConfigObjectId before the context resolves the name.
            props.AsGroup.ExpansionServer = new NullableValueDto<ExchangeConfigObjectIdDto>(
                ToExchangeConfigObjectId(
                    admProps.ExpansionServer,
                    ExchangeConfigurationObjectType.ExpansionServer,
                    ExchangeConfigObjectIdType.Name,
                    context));
        }

        /// <summary>
        /// Contacts need no context; the rich text format enum is cast by numeric value between
        /// interop and web types.
        /// </summary>
        private static void ConvertFromMailContactAdmParameters(ExchangePropertiesDto props, IAdmExchangeMailContactParameters admProps)
        {
            props.AsContact = new ExchangeMailContactPropertiesDto();
            props.AsContact.UseMapiRichTextFormat = (UseMapiRichTextFormatType)admProps.UseMapiRichTextFormat;
            // A missing external address leaves the DTO field at its default;
            // ConvertFromAdmExternalAddress is called only with a non-null address.
            if (admProps.ExternalEmailAddress != null)
            {
                props.AsContact.ExternalEmailAddress = ConvertFromAdmExternalAddress(admProps.ExternalEmailAddress);
            }
        }

        /// <summary>
        /// Applies a partial auto-reply change. The state is changed in two steps whose order
        /// matters: Enabled false forces Disabled, Enabled true moves Disabled to Enabled but keeps
        /// an existing Scheduled, and then a Schedule, if present, switches a non-disabled state to
        /// Scheduled or Enabled. So Enabled true with Schedule.Enabled true takes a disabled
        /// mailbox through Enabled to Scheduled, while Enabled false with Schedule.Enabled true
        /// leaves it Disabled.
        /// </summary>
        private static void ModifyAdmAutoReplyConfiguration(IAdmExchangeMailboxAutoReplyConfiguration admSettings, ExchangeAutoReplyValueDto modification)
        {
            if (modification is null)
            {
                return;
            }

            // The calendar-blocking and meeting settings need the second interface, reached by
            // direct cast.
            var admSettingsExt = (IAdmExchangeMailboxAutoReplyConfiguration2)admSettings;

            if (modification.Enabled.HasValue)
            {
                if (!modification.Enabled.Value)
                {
                    admSettings.AutoReplyState = ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_DISABLED;
                }
                else if (admSettings.AutoReplyState == ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_DISABLED)
                {
                    admSettings.AutoReplyState = ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_ENABLED;
                }
            }

            if (modification.Internal != null)
            {
                admSettings.InternalMessage = modification.Internal.Message;
            }

            if (modification.External != null)
            {
                admSettings.ExternalAudience = modification.External.Audience;
                admSettings.ExternalMessage = modification.External.Message;
            }

            if (modification.Schedule != null)
            {
                // Reading the state again here sees any change made above, which is why the
                // Enabled block has to run first.
                if (admSettings.AutoReplyState != ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_DISABLED)
                {
                    admSettings.AutoReplyState = modification.Schedule.Enabled
                        ? ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_SCHEDULED
                        : ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_ENABLED;
                }

                // Start and end are written together only when a period is supplied; otherwise the
                // stored times stay as they are.
                if (modification.Schedule.Period != null)
                {
                    admSettings.StartTime = modification.Schedule.Period.Start;
                    admSettings.EndTime = modification.Schedule.Period.End;
                }

                var blockCalendar = modification.Schedule.BlockCalendar;
                if (blockCalendar != null)
                {
                    admSettingsExt.BlockCalendar = blockCalendar.Enabled;
                    admSettingsExt.BlockCalendarEventTitle = blockCalendar.EventTitle;
                }

                // Unlike BlockCalendar and CancelMeeting, this value has no presence check of its
                // own and is written whenever a Schedule is supplied.
                admSettingsExt.AutoDeclineNewRequests = modification.Schedule.DeclineInvitations;

                var cancelMeeting = modification.Schedule.CancelMeeting;
                if (cancelMeeting != null)
                {
                    admSettingsExt.CancelMeetings = cancelMeeting.Enabled;
                    admSettingsExt.CancelMeetingMessageType = cancelMeeting.MessageType;
                    admSettingsExt.CancelMeetingMessage = cancelMeeting.Message;
                }
            }
        }

        /// <summary>
        /// Each quota is converted to kilobytes with GetKBytesSafe, and a quota the mailbox does
        /// not have stays null.
        /// </summary>
        private static ExchangeStorageQuotasDto ConvertToStorageQuotas(IAdmExchangeStorageQuotas admValue)
        {
            return new ExchangeStorageQuotasDto
            {
                UseDatabaseDefaults = admValue.UseDatabaseQuotaDefaults,
                IssueWarning = admValue.IssueWarningQuota?.GetKBytesSafe(),
                ProhibitSend = admValue.ProhibitSendQuota?.GetKBytesSafe(),
                ProhibitSendReceive = admValue.ProhibitSendReceiveQuota?.GetKBytesSafe()
            };
        }

        /// <summary>
        /// Retention settings are read from the same storage-quotas object as the quotas.
        /// </summary>
        private static ExchangeDeletedRetentionDto ConvertToDeletedRetention(IAdmExchangeStorageQuotas admValue)
        {
            return new ExchangeDeletedRetentionDto
            {
                UseDatabaseDefaults = admValue.UseDatabaseRetentionDefaults,
                RetainFor = admValue.RetainDeletedItemsFor,
                RetainUntilBackup = admValue.RetainDeletedItemsUntilBackup
            };
        }

        /// <summary>
        /// Interop date values arrive as object. Null, a value that does not unbox to DateTime, and
        /// DateTime.MinValue all give null, so a boxed string, for example, ends up as null rather
        /// than an error.
        /// </summary>
        private static DateTime? ConvertToDateTime(object source)
        {
            if (source is null)
            {
                return null;
            }

            try
            {
                var value = (DateTime)source;
                if (value == DateTime.MinValue)
                {
                    return null;
                }
                return value;
            }
            catch (InvalidCastException)
            {
                // The unboxing cast throws InvalidCastException for any other boxed type; catching
                // only that type lets other failures propagate.
                return null;
            }
        }

        /// <summary>
        /// Writes the shared recipient properties. Each scalar is written only when the DTO carries
        /// it, either non-null or HasValue, so omitted fields keep their stored values. Reference
        /// lists are rebuilt with ModifyObjectReferenceCollection, which keeps existing well-known
        /// security principals.
        /// </summary>
        private void ModifyCommonAdmExchangeMailParameters(
            IAdmExchangeMailParameters admParameters,
            ExchangePropertiesDto modifications)
        {
            // General
            if (modifications.Alias != null)
            {
                admParameters.Alias = modifications.Alias;
            }

            if (modifications.SimpleDisplayName != null)
            {
                admParameters.SimpleDisplayName = modifications.SimpleDisplayName;
            }

            if (modifications.HiddenFromAddressList.HasValue)
            {
                admParameters.HiddenFromExchangeAddressList = modifications.HiddenFromAddressList.Value;
            }

            if (modifications.MailTip != null)
            {
                // The tip is written as given, without the html and body wrapper that
                // TrimHtmlTagsFromMailTip removes on read.
                admParameters.MailTip = modifications.MailTip;
            }

            if (modifications.EmailAddressPolicyEnabled.HasValue)
            {
                admParameters.EmailAddressPolicyEnabled = modifications.EmailAddressPolicyEnabled.Value;
            }

            var custAttrModif = modifications.CustomAttributes;
            // Modification is enabled for each index that is set. Only the keys present are
            // written, and other indexes keep their values.
            if (custAttrModif != null && custAttrModif.Count > 0)
            {
                foreach (var attr in custAttrModif)
                {
                    // Modification is switched on for the index before its value is set, so both
                    // calls are needed for the new value to be written.
                    admParameters.CustomAttributes.SetCustomAttributeModificationEnabled(attr.Key, true);
                    admParameters.CustomAttributes.SetCustomAttribute(attr.Key, attr.Value);
                }
            }

            // The collection is read from the property, rebuilt in place and assigned back, the
            // same read, modify and assign pattern used for reference lists throughout this class.
            if (modifications.SendAs != null)
            {
                var sendAsRef = admParameters.SendAs;
                ModifyObjectReferenceCollection(sendAsRef, modifications.SendAs.Objects);
                admParameters.SendAs = sendAsRef;
            }

            if (modifications.GrantSendOnBehalfTo != null)
            {
                var grantSendOnBehalfToRef = admParameters.GrantSendOnBehalfTo;
                ModifyObjectReferenceCollection(grantSendOnBehalfToRef, modifications.GrantSendOnBehalfTo.Objects);
                admParameters.GrantSendOnBehalfTo = grantSendOnBehalfToRef;
            }

            // Only the mail flow sections present in the DTO are changed;
            // ModifyAdmMailFlowSettings makes its own checks per section.
            var mailFlowSettings = modifications.MailFlowSettings;
            if (mailFlowSettings != null)
            {
                ModifyAdmMailFlowSettings(admParameters.MailFlowSettings, mailFlowSettings);
            }

            // A supplied address list replaces the whole stored list; an absent one leaves the
            // addresses alone.
            if (modifications.EmailAddresses != null)
            {
                ModifyAdmProxyAddresses(admParameters, modifications.EmailAddresses);
            }
        }

        /// <summary>
        /// Writes resource mailbox settings present in AsResource, leaving absent fields as they
        /// are. Requester lists are rebuilt with ModifyObjectReferenceCollection, and FullAccess
        /// goes through the same rights rebuild used for user mailboxes.
        /// </summary>
        private void ModifyAdmExchangeResourceMailboxParameters(IAdmExchangeResourceMailboxParameters admProps, ExchangePropertiesDto modifications)
        {
            // General
            if (modifications.AsResource.AddressBookPolicy != null)
            {
                // The policy is written by name, so the id string from the DTO becomes a custom-id
                // reference; a wrapped null gives a null reference.
                admProps.AddressBookPolicy = FromExchangeConfigObjectId(modifications.AsResource.AddressBookPolicy.Value, ExchangeConfigObjectIdType.Name);
            }

            var resourceCapacity = modifications.AsResource.ResourceCapacity;
            if (resourceCapacity.HasValue)
            {
                admProps.ResourceCapacity = resourceCapacity.Value;
            }

            if (modifications.AsResource.ResourceDelegates != null)
            {
                var resourceDelegatesRef = admProps.ResourceDelegates;
                ModifyObjectReferenceCollection(resourceDelegatesRef, modifications.AsResource.ResourceDelegates.Objects);
                admProps.ResourceDelegates = resourceDelegatesRef;
            }

            var forwardRequestsToDelegates = modifications.AsResource.ForwardRequestsToDelegates;
            if (forwardRequestsToDelegates.HasValue)
            {
                admProps.ForwardRequestsToDelegates = forwardRequestsToDelegates.Value;
            }

            if (modifications.AsResource.InPolicyRequests != null)
            {
                var inPolicyReqs = modifications.AsResource.InPolicyRequests;
                // The processing mode is written whenever InPolicyRequests is supplied, while each
                // requester list is touched only when its own block is present.
                admProps.InPolicyRequestsProcessingMode = inPolicyReqs.Mode;
                if (inPolicyReqs.Automatic != null)
                {
                    admProps.InPolicyBookFromMode = inPolicyReqs.Automatic.Mode;
                    var inPolicyReqsFromRef = admProps.InPolicyBookFrom;
                    ModifyObjectReferenceCollection(inPolicyReqsFromRef, inPolicyReqs.Automatic.Objects);
                    admProps.InPolicyBookFrom = inPolicyReqsFromRef;
                }

                if (inPolicyReqs.Manual != null)
                {
                    admProps.InPolicyRequestFromMode = inPolicyReqs.Manual.Mode;
                    var inPolicyReqsManualFromRef = admProps.InPolicyRequestFrom;
                    ModifyObjectReferenceCollection(inPolicyReqsManualFromRef, inPolicyReqs.Manual.Objects);
                    admProps.InPolicyRequestFrom = inPolicyReqsManualFromRef;
                }
            }

            if (modifications.AsResource.OutPolicyRequests != null)
            {
                var outPolicyReqs = modifications.AsResource.OutPolicyRequests;
                admProps.OutPolicyRequestFromMode = outPolicyReqs.Mode;
                var outPolicyReqsFromRef = admProps.OutPolicyRequestFrom;
                ModifyObjectReferenceCollection(outPolicyReqsFromRef, outPolicyReqs.Objects);
                admProps.OutPolicyRequestFrom = outPolicyReqsFromRef;
            }

            if (modifications.AsResource.AllowRecurringMeetings.HasValue)
            {
                admProps.AllowRecurringMeetings = modifications.AsResource.AllowRecurringMeetings.Value;
            }

            if (modifications.AsResource.AllowConflicts.HasValue)
            {
                admProps.AllowConflicts = modifications.AsResource.AllowConflicts.Value;
            }

            if (modifications.AsResource.ScheduleOnlyDuringWorkHours.HasValue)
            {
                admProps.ScheduleOnlyDuringWorkHours = modifications.AsResource.ScheduleOnlyDuringWorkHours.Value;
            }

            if (modifications.AsResource.EnforceSchedulingHorizon.HasValue)
            {
                admProps.EnforceSchedulingHorizon = modifications.AsResource.EnforceSchedulingHorizon.Value;
            }

            var bookingWindow = modifications.AsResource.BookingWindowInDays;
            if (bookingWindow.HasValue)
            {
                // A value of 0 is written as given here, which the reader shows as null on the
                // next read.
                admProps.BookingWindowInDays = bookingWindow.Value;
            }

            var maxDur = modifications.AsResource.MaximumDurationInMinutes;
            if (maxDur.HasValue)
            {
                admProps.MaximumDurationInMinutes = maxDur.Value;
            }

            if (modifications.AsResource.MeetingOrganizerReply != null)
            {
                admProps.MeetingOrganizerReply = modifications.AsResource.MeetingOrganizerReply;
            }

            if (modifications.AsResource.SendOrganizerInfoOnRequestDeclined.HasValue)
            {
                admProps.SendOrganizerInfoOnRequestDeclined = modifications.AsResource.SendOrganizerInfoOnRequestDeclined.Value;
            }

            if (modifications.AsResource.DeleteAttachments.HasValue)
            {
                admProps.DeleteAttachments = modifications.AsResource.DeleteAttachments.Value;
            }

            if (modifications.AsResource.DeleteComments.HasValue)
            {
                admProps.DeleteComments = modifications.AsResource.DeleteComments.Value;
            }

            if (modifications.AsResource.DeleteSubject.HasValue)
            {
                admProps.DeleteSubject = modifications.AsResource.DeleteSubject.Value;
            }

            if (modifications.AsResource.DeleteNonCalendarItems.HasValue)
            {
                admProps.DeleteNonCalendarItems = modifications.AsResource.DeleteNonCalendarItems.Value;
            }

            if (modifications.AsResource.AddOrganizerToSubject.HasValue)
            {
                admProps.AddOrganizerToSubject = modifications.AsResource.AddOrganizerToSubject.Value;
            }

            if (modifications.AsResource.RemovePrivateProperty.HasValue)
            {
                admProps.RemovePrivateProperty = modifications.AsResource.RemovePrivateProperty.Value;
            }

            if (modifications.AsResource.TentativePendingApproval.HasValue)
            {
                admProps.TentativePendingApproval = modifications.AsResource.TentativePendingApproval.Value;
            }

            if (modifications.AsResource.FullAccess != null)
            {
                // The result of the rebuild is assigned back to MailboxRights; the helper returns
                // the same rights object it modified.
                admProps.MailboxRights = ConvertToFullAccessTrusteesAdmParameters(modifications.AsResource.FullAccess, admProps.MailboxRights);
            }
        }

        /// <summary>
        /// Writes group settings present in AsGroup; the expansion server is written by name as a
        /// custom-id reference.
        /// </summary>
        private static void ModifyAdmExchangeMailGroupParameters(IAdmExchangeMailGroupParameters admProps, ExchangePropertiesDto modifications)
        {
            if (modifications.AsGroup.SendOofMessageToOriginator.HasValue)
            {
                admProps.SendOofMessageToOriginator = modifications.AsGroup.SendOofMessageToOriginator.Value;
            }
            if (modifications.AsGroup.ReportToManager.HasValue)
            {
                admProps.ReportToManager = modifications.AsGroup.ReportToManager.Value;
            }
            if (modifications.AsGroup.ReportToOriginator.HasValue)
            {
                admProps.ReportToOriginator = modifications.AsGroup.ReportToOriginator.Value;
            }
            if (modifications.AsGroup.ExpansionServer != null)
            {
                admProps.ExpansionServer = FromExchangeConfigObjectId(modifications.AsGroup.ExpansionServer.Value, ExchangeConfigObjectIdType.Name);
            }
        }

        /// <summary>
        /// Writes contact settings present in AsContact, casting the rich text format by numeric
        /// value back to the interop enum.
        /// </summary>
        private static void ModifyAdmExchangeMailContactParameters(IAdmExchangeMailContactParameters admProps, ExchangePropertiesDto modifications)
        {
            if (modifications.AsContact.UseMapiRichTextFormat.HasValue)
            {
                admProps.UseMapiRichTextFormat = (ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM)modifications.AsContact.UseMapiRichTextFormat.Value;
            }

            if ((modifications.AsContact.ExternalEmailAddress != null))
            {
                // An empty string passes through ConvertToAdmExternalAddress as null, clearing the
                // external address; any other string is parsed by AdmExchangeProxyAddress.Parse.
                admProps.ExternalEmailAddress = ConvertToAdmExternalAddress(modifications.AsContact.ExternalEmailAddress);
            }
        }

        /// <summary>
        /// Writes mailbox-specific settings in a fixed order: auto-reply, calendar settings,
        /// calendar permissions, mailbox members, full access, storage, policies and features.
        /// Mailbox members and full access both rewrite the full-access trustee list, so when both
        /// are supplied the later full-access step decides the final list.
        /// </summary>
        private void ModifyAdmExchangeMailboxParameters(IAdmExchangeMailboxParameters admProps, ExchangePropertiesDto modifications)
        {
            //  Auto-reply
            if (modifications.AsMailbox.AutoReply != null)
            {
                // The auto-reply configuration is read, changed in place and assigned back so the
                // parameters object receives the changed settings.
                var autoReplySettings = admProps.AutoReplyConfiguration;
                ModifyAdmAutoReplyConfiguration(autoReplySettings, modifications.AsMailbox.AutoReply);
                admProps.AutoReplyConfiguration = autoReplySettings;
            }

            //  Calendar settings
            if (modifications.AsMailbox.CalendarSettings != null)
            {
                var calendarSettingsModif = modifications.AsMailbox.CalendarSettings;
                // The calendar settings are replaced wholesale by a new object; any setting not
                // carried by the DTO takes the default of AdmExchangeMailboxCalendarSettings
                // rather than its stored value.
                admProps.CalendarSettings = ConvertToCalendarAdmParameters(calendarSettingsModif);
            }

            //  Calendar permissions
            if (modifications.AsMailbox.CalendarAccess != null)
            {
                IAdmExchangeMailboxParameters2 admParams = null;
                try
                {
                    // Calendar permissions exist only on the second mailbox interface; a failed
                    // cast is swallowed, admParams stays null and the permission change is skipped
                    // without error.
                    admParams = (IAdmExchangeMailboxParameters2)admProps;
                }
                catch (Exception)
                {
                }
                if (admParams != null)
                {
                    IAdmExchangeCalendarPermissionModificationCollection calendarPermissionsRef = admParams.CalendarPermissions;
                    ModifyCalendarPermissionCollection(calendarPermissionsRef, modifications.AsMailbox.CalendarAccess);
                    admParams.CalendarPermissions = calendarPermissionsRef;
                }
            }

            // Mailbox members
            if (modifications.AsMailbox.MailboxMembers != null)
            {
                // A null member list is treated as empty, which leaves only the well-known
                // security principals among the full-access trustees and in SendAs.
                ApplyMailboxMembers(modifications.AsMailbox.MailboxMembers.Objects ?? Array.Empty<ExchangeObjectReferenceDto>(), admProps);
            }

            //  Full access permissions
            if (modifications.AsMailbox.FullAccess != null)
            {
                // Runs after ApplyMailboxMembers, so when both are supplied its list replaces the
                // members written just before, apart from kept well-known principals.
                admProps.MailboxRights = ConvertToFullAccessTrusteesAdmParameters(modifications.AsMailbox.FullAccess, admProps.MailboxRights);
            }

            //  Storage quotas
            var storageQuotas = modifications.AsMailbox.StorageQuotas;
            var deletedRetention = modifications.AsMailbox.DeletedRetention;
            // The storage-quotas object is fetched only when at least one of the two parts is
            // supplied, and both parts change that same object in place.
            if (storageQuotas != null || deletedRetention != null)
            {
                var admStorageQuotas = admProps.StorageQuotas;
                if (storageQuotas != null)
                {
                    ModifyMailboxStorageQuotasAdmParameters(admStorageQuotas, storageQuotas);
                }
                if (deletedRetention != null)
                {
                    ModifyMailboxDeletedRetentionAdmParameters(admStorageQuotas, deletedRetention);
                }
            }

            // Called without a presence check because each policy inside is written only when its
            // own DTO field is non-null.
            ConvertToMailboxPoliciesAdmParameters(admProps, modifications.AsMailbox);

            // Advanced Features
            var features = modifications.AsMailbox.Features;
            if (features != null)
            {
                ModifyAdmMailboxFeatures(admProps, features);
            }
        }

        /// <summary>
        /// Copies the five processing flags into a new settings object; a null DTO gives an object
        /// with default values only.
        /// </summary>
        private static AdmExchangeMailboxCalendarSettings ConvertToCalendarAdmParameters(ExchangeMailboxCalendarSettings calendarSettings)
        {
            var res = new AdmExchangeMailboxCalendarSettings();
            if (calendarSettings != null)
            {
                res.AutomateProcessing = calendarSettings.AutomateProcessing;
                res.AddNewRequestsTentatively = calendarSettings.AddNewRequestsTentatively;
                res.ProcessExternalMeetingMessages = calendarSettings.ProcessExternalMeetingMessages;
                res.RemoveForwardedMeetingNotifications = calendarSettings.RemoveForwardedMeetingNotifications;
                res.RemoveOldMeetingMessages = calendarSettings.RemoveOldMeetingMessages;
            }
            return res;
        }

        /// <summary>
        /// Replaces the whole calendar permission list. Every object first gets Reviewer, then each
        /// right entry finds its trustee either by integer position in Objects or by a reference
        /// compared with Equals and overrides that right; an entry whose reference matches nothing
        /// gets index -1 and is ignored. Objects [A, B] with Rights [{ObjectRef 1, Editor}] gives A
        /// as Reviewer and B as Editor.
        /// </summary>
        private void ModifyCalendarPermissionCollection(IAdmExchangeCalendarPermissionModificationCollection admPerms, ExchangeCalendarAccessValueDto calendarAccess)
        {
            if (calendarAccess is null)
            {
                return;
            }

            // The stored list is emptied first, so trustees missing from Objects lose their
            // calendar access.
            admPerms.Clear();

            var exchPerms = Array.ConvertAll(
                calendarAccess.Objects ?? Array.Empty<ExchangeObjectReferenceDto>(),
                x => new AdmExchangeCalendarPermission(ConvertToAdmObjectRef(x), ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_REVIEWER)
                );

            foreach (var item in calendarAccess.Rights ?? Enumerable.Empty<ExchangeObjectRefWithValueDto<ExchangeCalendarRight>>())
            {
                int index;
                if (item.ObjectRef is int objectIndex)
                {
                    index = objectIndex;
                }
                else
                {
                    var admObjRef = ConvertToAdmObjectRef((ExchangeObjectReferenceDto)item.ObjectRef);
                    // Array.FindIndex returns -1 when no built permission has an equal trustee,
                    // which the check below turns into a skipped entry.
                    index = Array.FindIndex(exchPerms, x => x.Trustee.Equals(admObjRef));
                }

                if (index >= 0)
                {
                    // Custom maps back by name and other rights by numeric value, mirroring
                    // ConvertCalendarPermissions.
                    exchPerms[index].AccessRight = item.Value == ExchangeCalendarRight.Custom ? ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_CUSTOM : (ADM_EXCHANGE_CALENDAR_RIGHT_ENUM)item.Value;
                }
            }

            foreach (var calendarPermission in exchPerms)
            {
                // Every built permission is appended, including those that kept the Reviewer
                // default.
                admPerms.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, calendarPermission);
            }
        }

        // Note that this is an intentional hack: we add mailbox members to the send as property as well to allow them to send and receive Exchange items via the mailbox.
        private void ApplyMailboxMembers(ExchangeObjectReferenceDto[] mailboxMembers, IAdmExchangeMailboxParameters admMailboxParams)
        {
            // The second rights interface offers the overloads that take the inherited-rights
            // flag; passing false here reads and writes only the explicitly granted full-access
            // trustees.
            var mbRights = (IAdmExchangeMailboxRights2)admMailboxParams.MailboxRights;
            var currentValue = mbRights.GetTrusteesGrantedRights(ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS, false);

            // The array overload keeps well-known principals from the current list and reuses
            // existing reference objects for trustees that are already present.
            var modifiedValue = ModifyObjectReferenceCollection(currentValue, mailboxMembers);

            // The rebuilt list replaces the explicit full-access trustees, and MailboxRights is
            // then assigned back so the parameters object receives the change.
            mbRights.SetTrusteesGrantedRights(modifiedValue, ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS, false);

            admMailboxParams.MailboxRights = mbRights;

            // mailbox members also have SendAs rights for the mailbox
            var sendAsRef = admMailboxParams.SendAs;
            // SendAs is rebuilt to the same member list, keeping only the well-known principals
            // from its previous content.
            ModifyObjectReferenceCollection(sendAsRef, mailboxMembers);
            admMailboxParams.SendAs = sendAsRef;
        }

        /// <summary>
        /// Rebuilds the full-access trustee list from the DTO, writes it with the DTO's
        /// IncludeInherited flag, and then sets automapping per trustee. An automapping entry names
        /// its trustee either by integer position in Objects or by a reference of its own. Objects
        /// must be non-null because its length and elements are read.
        /// </summary>
        private IAdmExchangeMailboxRights ConvertToFullAccessTrusteesAdmParameters(
            ExchangeFullAccessValueDto fullAccessPerms,
            IAdmExchangeMailboxRights admRights)
        {
            int count = fullAccessPerms.Objects.Length;

            // The current trustees are read once and used both for the rebuild and, below, to
            // match automapping targets to existing references.
            var currentValue = admRights.GetTrusteesGrantedRights(ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS);

            var modifiedValue = ModifyObjectReferenceCollection(currentValue, fullAccessPerms.Objects);

            var admRightsExt = (IAdmExchangeMailboxRights2)admRights;
            admRightsExt.SetTrusteesGrantedRights(
                modifiedValue,
                ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS,
                fullAccessPerms.IncludeInherited);

            if (fullAccessPerms.Automapping != null)
            {
                foreach (var automapping in fullAccessPerms.Automapping)
                {
                    // An integer ObjectRef indexes fullAccessPerms.Objects, so {ObjectRef 0, Value
                    // true} turns automapping on for the first listed trustee.
                    ExchangeObjectReferenceDto objectRef =
                        automapping.ObjectRef is int index
                        ? fullAccessPerms.Objects[index]
                        : (ExchangeObjectReferenceDto)automapping.ObjectRef;

                    // Matching against the current list lets automapping target the reference
                    // object already stored for that trustee when its GUID, SID or DN matches.
                    var admObjRef = ToAdmObjectRefSafe(objectRef, currentValue);

                    admRightsExt.SetAutoMappingFor(admObjRef, automapping.Value);
                }
            }

            // The same rights object that was passed in is returned after being changed through
            // its second interface.
            return admRights;
        }

        /// <summary>
        /// A missing UseDatabaseDefaults becomes false, and every quota is written each time, with
        /// a missing quota passed as null to ToAdmByteQuantifiedSizeKb.
        /// </summary>
        private void ModifyMailboxStorageQuotasAdmParameters(IAdmExchangeStorageQuotas admValue, ExchangeStorageQuotasDto value)
        {
            admValue.UseDatabaseQuotaDefaults = value.UseDatabaseDefaults.GetValueOrDefault();
            admValue.IssueWarningQuota = adsiConvert.ToAdmByteQuantifiedSizeKb(value.IssueWarning);
            admValue.ProhibitSendQuota = adsiConvert.ToAdmByteQuantifiedSizeKb(value.ProhibitSend);
            admValue.ProhibitSendReceiveQuota = adsiConvert.ToAdmByteQuantifiedSizeKb(value.ProhibitSendReceive);
        }

        private void ModifyMailboxDeletedRetentionAdmParameters(IAdmExchangeStorageQuotas admValue, ExchangeDeletedRetentionDto value)
        {
            // With database defaults on, only the flag is written and the stored retention values
            // are left untouched.
            if (value.UseDatabaseDefaults.GetValueOrDefault())
            {
                admValue.UseDatabaseRetentionDefaults = true;
                return;
            }

            admValue.UseDatabaseRetentionDefaults = false;
            // Missing values become 0 and false through GetValueOrDefault rather than keeping
            // their stored values.
            admValue.RetainDeletedItemsFor = value.RetainFor.GetValueOrDefault();
            admValue.RetainDeletedItemsUntilBackup = value.RetainUntilBackup.GetValueOrDefault();
        }

        /// <summary>
        /// Reads the four mailbox policies by name through the context. Sharing and role assignment
        /// policies are stored as plain ids, while retention and address book policies are wrapped
        /// in NullableValueDto; ConvertToMailboxPoliciesAdmParameters unwraps them the same way.
        /// </summary>
        private void ConvertFromMailboxPoliciesAdmParameters(
            ExchangeMailboxPropertiesDto mailboxParameters,
            IAdmExchangeMailboxParameters admMailboxParameters,
            IConvertMailParametersContext context)
        {
            // Sharing
            mailboxParameters.SharingPolicy = ToExchangeConfigObjectId(
                admMailboxParameters.SharingPolicy,
                ExchangeConfigurationObjectType.SharingPolicy,
                ExchangeConfigObjectIdType.Name,
                context);


            // RBAC
            mailboxParameters.RoleAssignmentPolicy = ToExchangeConfigObjectId(
                admMailboxParameters.RoleAssignmentPolicy,
                ExchangeConfigurationObjectType.RoleAssignmentPolicy,
                ExchangeConfigObjectIdType.Name,
                context);

            // Retention policy
            mailboxParameters.RetentionPolicy = new NullableValueDto<ExchangeConfigObjectIdDto>(
                ToExchangeConfigObjectId(
                    admMailboxParameters.RetentionPolicy,
                    ExchangeConfigurationObjectType.RetentionPolicy,
                    ExchangeConfigObjectIdType.Name,
                    context));


            // Address Book policy
            mailboxParameters.AddressBookPolicy = new NullableValueDto<ExchangeConfigObjectIdDto>(
                ToExchangeConfigObjectId(
                    admMailboxParameters.AddressBookPolicy,
                    ExchangeConfigurationObjectType.AddressBookPolicy,
                    ExchangeConfigObjectIdType.Name,
                    context));
        }

        /// <summary>
        /// Writes each policy only when its DTO field is non-null, always by name as a custom-id
        /// reference. Retention and address book policies are unwrapped through Value, so a wrapper
        /// around null clears the policy.
        /// </summary>
        private void ConvertToMailboxPoliciesAdmParameters(
            IAdmExchangeMailboxParameters admMailboxParameters,
            ExchangeMailboxPropertiesDto mailboxParameters)
        {
            // Sharing
            if (mailboxParameters.SharingPolicy != null)
            {
                admMailboxParameters.SharingPolicy =
                    FromExchangeConfigObjectId(mailboxParameters.SharingPolicy, ExchangeConfigObjectIdType.Name);
            }

            // RBAC
            if (mailboxParameters.RoleAssignmentPolicy != null)
            {
                admMailboxParameters.RoleAssignmentPolicy =
                    FromExchangeConfigObjectId(mailboxParameters.RoleAssignmentPolicy, ExchangeConfigObjectIdType.Name);
            }

            // MRM
            if (mailboxParameters.RetentionPolicy != null)
            {
                admMailboxParameters.RetentionPolicy =
                    FromExchangeConfigObjectId(mailboxParameters.RetentionPolicy.Value, ExchangeConfigObjectIdType.Name);
            }

            // Address Book policy
            if (mailboxParameters.AddressBookPolicy != null)
            {
                admMailboxParameters.AddressBookPolicy =
                    FromExchangeConfigObjectId(mailboxParameters.AddressBookPolicy.Value, ExchangeConfigObjectIdType.Name);
            }
        }

        #region Advanced Features

        /// <summary>
        /// Converts every feature the collection reports with a converter chosen by its type and
        /// places the result in the matching DTO slot; types outside the switch are converted and
        /// then dropped. The ActiveSync policy is read separately afterwards because the plain
        /// ActiveSync converter carries no parameters.
        /// </summary>
        private ExchangeMailboxFeaturesDto ConvertFromAdmMailboxFeatures(IAdmExchangeMailboxParameters admProps, IConvertMailParametersContext context)
        {
            IAdmExchangeMailboxFeatureCollection collection = admProps.MailboxFeatures;

            var result = new ExchangeMailboxFeaturesDto();

            int count = collection.Count;
            for (int i = 0; i < count; i++)
            {
                IAdmExchangeMailboxFeature admFeature = collection.GetItemByIndex(i);
                // A fresh converter is created per feature, each holding this instance and the
                // collection.
                var dto = FeatureConverter.Create(admFeature.FeatureType, this, collection).ToDto(admFeature, context);

                switch (admFeature.FeatureType)
                {
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA:
                        result.Owa = dto;
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC:
                        result.ActiveSync = dto;
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP:
                        result.OutlookApp = dto;
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING:
                        result.Um = dto;
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI:
                        result.Mapi = dto;
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3:
                        result.Pop3 = dto;
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP:
                        result.Imap = dto;
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE:
                        result.Archive = dto;
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD:
                        result.RetentionHold = dto;
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD:
                        result.LitigationHold = dto;
                        break;
                }
            }

            // The policy is read through the second ActiveSync interface, reached by direct cast,
            // and becomes MobileDevicesPolicy resolved by name.
            var admActiveSync = (IAdmExchangeMailboxActiveSyncFeature2)collection.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC);
            result.MobileDevicesPolicy = new NullableValueDto<ExchangeConfigObjectIdDto>(ToExchangeConfigObjectId(admActiveSync.Policy,
                                                                              ExchangeConfigurationObjectType.ActiveSyncMailboxPolicy,
                                                                              ExchangeConfigObjectIdType.Name,
                                                                              context));

            return result;
        }

        /// <summary>
        /// Applies feature changes one type at a time in a fixed order, skipping any feature whose
        /// DTO is null. The ActiveSync policy and mobile device changes are applied last, on the
        /// ActiveSync feature taken from the same collection.
        /// </summary>
        private void ModifyAdmMailboxFeatures(IAdmExchangeMailboxParameters admProps, ExchangeMailboxFeaturesDto modifications)
        {
            var features = admProps.MailboxFeatures;

            ModifyAdmMailboxFeature(features, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA, modifications.Owa);
            ModifyAdmMailboxFeature(features, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC, modifications.ActiveSync);
            ModifyAdmMailboxFeature(features, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP, modifications.OutlookApp);
            ModifyAdmMailboxFeature(features, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING, modifications.Um);
            ModifyAdmMailboxFeature(features, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI, modifications.Mapi);
            ModifyAdmMailboxFeature(features, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3, modifications.Pop3);
            ModifyAdmMailboxFeature(features, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP, modifications.Imap);
            ModifyAdmMailboxFeature(features, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE, modifications.Archive);
            ModifyAdmMailboxFeature(features, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD, modifications.RetentionHold);
            ModifyAdmMailboxFeature(features, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD, modifications.LitigationHold);

            if (modifications.MobileDevicesPolicy != null)
            {
                // The policy is set together with two modification flags; the DTO's wrapped null
                // clears the policy.
                var activeSync = GetAdmFeature<IAdmExchangeMailboxActiveSyncFeature>(features, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC);
                activeSync.Policy = FromExchangeConfigObjectId(modifications.MobileDevicesPolicy.Value, ExchangeConfigObjectIdType.Name);
                activeSync.PolicyModificationEnabled = true;
                activeSync.ParametersModificationsEnabled = true;
            }

            // Mobile device changes are applied only when the array has entries.
            if (!modifications.MobileDevices.IsNullOrEmpty())
            {
                UpdateExchangeMobileDevices(
                    GetAdmFeature<IAdmExchangeMailboxActiveSyncFeature>(features, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC),
                    modifications.MobileDevices);
            }
        }

        /// <summary>
        /// Hands one feature DTO to the converter for its type, along with the interop feature of
        /// that type from the collection.
        /// </summary>
        private void ModifyAdmMailboxFeature(
            IAdmExchangeMailboxFeatureCollection admFeatures,
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM type,
            ExchangeMailboxFeatureDto dto)
        {
            if (dto is null)
            {
                return;
            }

            FeatureConverter
                .Create(type, this, admFeatures)
                .FromDto(dto, admFeatures.GetItemByType(type));
        }

        /// <summary>
        /// A direct cast, so asking for a type the stored feature does not implement throws
        /// InvalidCastException.
        /// </summary>
        private static T GetAdmFeature<T>(IAdmExchangeMailboxFeatureCollection admFeatures, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureType)
            where T : IAdmExchangeMailboxFeature
        {
            return (T)admFeatures.GetItemByType(featureType);
        }

        /// <summary>
        /// Base for per-feature converters. Create picks the subclass for a feature type and sets
        /// the back reference to the outer converter and the feature collection, so subclasses can
        /// call outer helpers such as ToExchangeConfigObjectId and reach adsiConvert.
        /// </summary>
        private abstract class FeatureConverter
        {
            protected ExchangeConvert Convert { get; private set; }

            protected IAdmExchangeMailboxFeatureCollection Features { get; private set; }


            public abstract ExchangeMailboxFeatureDto ToDto(
                IAdmExchangeMailboxFeature admFeature,
                IConvertMailParametersContext context);

            public abstract void FromDto(
                ExchangeMailboxFeatureDto feature,
                IAdmExchangeMailboxFeature admFeature);


            /// <summary>
            /// OWA, UM, POP3, IMAP, archive, retention hold and litigation hold get dedicated
            /// converters; ActiveSync, Outlook app, MAPI and any other type fall to the generic
            /// converter, which carries only the Enabled state and the load error.
            /// </summary>
            public static FeatureConverter Create(
                ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM type,
                ExchangeConvert convert,
                IAdmExchangeMailboxFeatureCollection features)
            {
                FeatureConverter converter;
                switch (type)
                {
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA:
                        converter = new OwaFeatureConverter();
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING:
                        converter = new UmFeatureConverter();
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3:
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP:
                        converter = new ProtocolFeatureConverter();
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE:
                        converter = new ArchiveFeatureConverter();
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD:
                        converter = new RetentionHoldFeatureConverter();
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD:
                        converter = new LitigationHoldFeatureConverter();
                        break;
                    default:
                        converter = new FeatureConverter<IAdmExchangeMailboxFeature>();
                        break;
                }
                // The properties have private setters in the base class, so this static factory is
                // where they are assigned, after the subclass is built.
                converter.Convert = convert;
                converter.Features = features;
                return converter;
            }
        }

        /// <summary>
        /// Generic converter that handles the enable and disable flow and leaves parameter mapping
        /// to three overridable hooks; the base hooks map no parameters. TAdmFeature is the interop
        /// interface each subclass casts the feature to.
        /// </summary>
        private class FeatureConverter<TAdmFeature> : FeatureConverter where TAdmFeature : IAdmExchangeMailboxFeature
        {
            public sealed override ExchangeMailboxFeatureDto ToDto(
                IAdmExchangeMailboxFeature admFeature,
                IConvertMailParametersContext context)
            {
                // An empty load error message is turned into null so the DTO carries ParamsError
                // only when there is a real message.
                string paramError = admFeature.LoadParametersErrorMessage;
                if (string.IsNullOrEmpty(paramError))
                {
                    paramError = null;
                }
                return new ExchangeMailboxFeatureDto
                {
                    Enabled = admFeature.Enabled,
                    ParamsError = paramError,
                    Params = ToDtoParams((TAdmFeature)admFeature, context),
                };
            }

            /// <summary>
            /// Disabling wins: Enabled false disables the feature and ignores any Params. Enabled
            /// true enables it and, when the subclass builds enable parameters, uses those instead
            /// of Params. When Enabled is absent, or no enable parameters are built, Params are
            /// applied through FromDtoParams. Enabling an archive with a database, for example,
            /// goes through enable parameters and skips FromDtoParams.
            /// </summary>
            public sealed override void FromDto(ExchangeMailboxFeatureDto feature, IAdmExchangeMailboxFeature admFeature)
            {
                bool specialHandling = false;
                if (feature.Enabled.HasValue)
                {
                    if (!feature.Enabled.Value)
                    {
                        admFeature.Enabled = false;
                        return;
                    }
                    admFeature.Enabled = true;
                    var enableParams = CreateEnableParams(feature);
                    if (enableParams != null)
                    {
                        admFeature.EnableParameters = enableParams;
                        specialHandling = true;
                    }
                }
                if (!specialHandling && feature.Params != null)
                {
                    // The cast to TAdmFeature relies on Create having picked the converter that
                    // matches the feature's type.
                    FromDtoParams(feature, (TAdmFeature)admFeature);
                }
            }

            protected virtual ExchangeMailboxFeatureParamsDto ToDtoParams(TAdmFeature admFeature, IConvertMailParametersContext context)
            {
                return null;
            }

            protected virtual object CreateEnableParams(ExchangeMailboxFeatureDto feature)
            {
                return null;
            }

            protected virtual void FromDtoParams(ExchangeMailboxFeatureDto feature, TAdmFeature admFeature)
            {
            }
        }

        private class ProtocolFeatureConverter : FeatureConverter<IAdmExchangeMailboxProtocolFeature>
        {
            /// <summary>
            /// Both protocol values are written and the parameters are marked as modified;
            /// GetParamsAs picks the protocol DTO out of the feature's Params.
            /// </summary>
            protected override void FromDtoParams(ExchangeMailboxFeatureDto feature, IAdmExchangeMailboxProtocolFeature admFeature)
            {
                var prms = feature.GetParamsAs<ExchangeMailboxFeatureProtocolParamsDto>();
                admFeature.UseProtocolDefault = prms.UseDefaults;
                admFeature.MessagesRetrievalMimeFormat = prms.Format;
                admFeature.ParametersModificationsEnabled = true;
            }

            protected override ExchangeMailboxFeatureParamsDto ToDtoParams(
                IAdmExchangeMailboxProtocolFeature admFeature,
                IConvertMailParametersContext context)
            {
                return new ExchangeMailboxFeatureProtocolParamsDto()
                {
                    UseDefaults = admFeature.UseProtocolDefault,
                    Format = admFeature.MessagesRetrievalMimeFormat,
                };
            }
        }

        private class OwaFeatureConverter : FeatureConverter<IAdmExchangeMailboxOwaFeature>
        {
            /// <summary>
            /// The OWA policy is written by name, and both the policy and parameter modification
            /// flags are set.
            /// </summary>
            protected override void FromDtoParams(ExchangeMailboxFeatureDto feature, IAdmExchangeMailboxOwaFeature admFeature)
            {
                var prms = feature.GetParamsAs<ExchangeMailboxFeatureOutlookOnWebParamsDto>();
                admFeature.Policy = ExchangeConvert.FromExchangeConfigObjectId(prms.Policy, ExchangeConfigObjectIdType.Name);
                admFeature.PolicyModificationEnabled = true;
                admFeature.ParametersModificationsEnabled = true;
            }

            protected override ExchangeMailboxFeatureParamsDto ToDtoParams(
                IAdmExchangeMailboxOwaFeature admFeature,
                IConvertMailParametersContext context)
            {
                // A disabled OWA feature reports no parameters, so the policy is only shown when
                // the feature is on.
                if (!admFeature.Enabled)
                {
                    return null;
                }
                return new ExchangeMailboxFeatureOutlookOnWebParamsDto
                {
                    Policy = Convert.ToExchangeConfigObjectId(
                        admFeature.Policy,
                        ExchangeConfigurationObjectType.OwaMailboxPolicy,
                        ExchangeConfigObjectIdType.Name,
                        context),
                };
            }
        }

        private class UmFeatureConverter : FeatureConverter<IAdmExchangeMailboxUnifiedMessagingFeature>
        {
            /// <summary>
            /// A disabled UM feature reports no parameters. The policy id here uses the GUID id
            /// type rather than the name, and the PIN is never sent back to the client.
            /// CallsFromNonUsers is true only for the SEARCHENABLED flag, so any other flag value
            /// reads as false.
            /// </summary>
            protected override ExchangeMailboxFeatureParamsDto ToDtoParams(IAdmExchangeMailboxUnifiedMessagingFeature admFeature, IConvertMailParametersContext context)
            {
                if (!admFeature.Enabled)
                {
                    return null;
                }
                return new ExchangeMailboxFeatureUmParamsDto
                {
                    Info = new ExchangeMailboxFeatureUmParamsInfoDto
                    {
                        LockedOut = admFeature.LockedOut,
                        DialPlan = admFeature.DialPlan,
                        SipResourceId = admFeature.SipResourceIdentifier,
                        E164Address = admFeature.E164Address,
                        ExtensionNumber = admFeature.ExtensionNumber,
                    },
                    Policy = Convert.ToExchangeConfigObjectId(
                        admFeature.Policy,
                        ExchangeConfigurationObjectType.UMMailboxPolicy,
                        ExchangeConfigObjectIdType.Guid,
                        context),
                    Pin = null,
                    OperatorExtension = admFeature.OperatorNumber,
                    Extensions = ExchangeConvert.ConvertFromAdmUmProxyAddresses(admFeature.Extensions),
                    Options = new ExchangeMailboxFeatureUmOptions()
                    {
                        AutoSpeechRecognition = admFeature.AutomaticSpeechRecognitionEnabled,
                        CallsFromNonUsers = admFeature.AllowUMCallsFromNonUsersFlag == ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_SEARCHENABLED,
                        Fax = admFeature.FaxEnabled,
                        AnonymousCanLeaveMessages = admFeature.AnonymousCallersCanLeaveMessages,
                        CallAnsweringRules = admFeature.CallAnsweringRulesEnabled
                    }
                };
            }

            protected override object CreateEnableParams(ExchangeMailboxFeatureDto feature)
            {
                var prms = feature.GetParamsAs<ExchangeMailboxFeatureUmEnableParamsDto>();
                if (prms == null)
                {
                    return null;
                }

                var pin = prms.Pin;
                if (pin == null)
                {
                    pin = new ExchangeMailboxFeatureUmPinParamsDto { Autogenerate = true, Expired = true };
                }

                return new AdmExchangeEnableUMMailboxParams
                {
                    Policy = ExchangeConvert.FromExchangeConfigObjectId(prms.Policy, ExchangeConfigObjectIdType.Guid),
                    E164Address = prms.E164Address,
                    SipResourceIdentifier = prms.SipResourceId,
                    Extension = prms.Extension,
                    ExtensionAutoGenerationEnabled = string.IsNullOrEmpty(prms.Extension),
                    Pin = pin.Autogenerate ? null : pin.Pin,
                    PinExpired = pin.Expired
                };
            }

            /// <summary>
            /// A PIN reset is requested only when Reset is true, and the reset parameters are read,
            /// changed and assigned back. The policy, operator number and extension list are
            /// written each time, with the extension list replacing the stored one. The option
            /// flags are written only when Options is present.
            /// </summary>
            protected override void FromDtoParams(ExchangeMailboxFeatureDto feature, IAdmExchangeMailboxUnifiedMessagingFeature admFeature)
            {
                var prms = feature.GetParamsAs<ExchangeMailboxFeatureUmParamsDto>();

                var pin = prms.Pin;
                if (pin?.Reset == true)
                {
                    admFeature.PinResetEnabled = true;

                    var pinPrms = admFeature.PinResetParameters;
                    pinPrms.GeneratePinAutomatically = pin.Autogenerate;
                    pinPrms.Pin = pin.Pin;
                    pinPrms.PinExpired = pin.Expired;

                    admFeature.PinResetParameters = pinPrms;
                }

                admFeature.Policy = ExchangeConvert.FromExchangeConfigObjectId(prms.Policy, ExchangeConfigObjectIdType.Guid);
                admFeature.OperatorNumber = prms.OperatorExtension;
                admFeature.Extensions = ExchangeConvert.ConvertToAdmUmProxyAddresses(prms.Extensions);

                if (prms.Options != null)
                {
                    admFeature.AutomaticSpeechRecognitionEnabled = prms.Options.AutoSpeechRecognition;
                    // Writing maps true to SEARCHENABLED and false to NONE, which mirrors the
                    // read, where only SEARCHENABLED counts as true.
                    admFeature.AllowUMCallsFromNonUsersFlag = prms.Options.CallsFromNonUsers ? ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_SEARCHENABLED : ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_NONE;
                    admFeature.FaxEnabled = prms.Options.Fax;
                    admFeature.AnonymousCallersCanLeaveMessages = prms.Options.AnonymousCanLeaveMessages;
                    admFeature.CallAnsweringRulesEnabled = prms.Options.CallAnsweringRules;
                }
                admFeature.ParametersModificationsEnabled = true;
            }
        }

        private class ArchiveFeatureConverter : FeatureConverter<IAdmExchangeMailboxArchiveFeature>
        {
            /// <summary>
            /// A disabled archive reports no parameters; quotas and size are converted to
            /// kilobytes, with a missing size shown as 0.
            /// </summary>
            protected override ExchangeMailboxFeatureParamsDto ToDtoParams(IAdmExchangeMailboxArchiveFeature admFeature, IConvertMailParametersContext context)
            {
                if (!admFeature.Enabled)
                {
                    return null;
                }
                return new ExchangeMailboxFeatureArchiveParamsDto
                {
                    ArchiveName = admFeature.ArchiveName,
                    WarningQuota = admFeature.ArchiveWarningQuota?.GetKBytesSafe(),
                    Quota = admFeature.ArchiveQuota?.GetKBytesSafe(),
                    State = admFeature.State,
                    DatabaseName = admFeature.DatabaseName,
                    Size = admFeature.Size?.GetKBytesSafe() ?? 0
                };
            }

            /// <summary>
            /// Any enable parameters DTO yields a non-null result, so enabling an archive always
            /// bypasses FromDtoParams. A database string is parsed as a DirectoryObjectKey and
            /// wrapped as a mailbox-database configuration reference; an empty one leaves Database
            /// unset.
            /// </summary>
            protected override object CreateEnableParams(ExchangeMailboxFeatureDto feature)
            {
                var prms = feature.GetParamsAs<ExchangeMailboxFeatureArchiveEnableParamsDto>();
                if (prms == null)
                {
                    return null;
                }
                var res = new AdmExchangeEnableArchiveMailboxParams();
                if (!string.IsNullOrEmpty(prms.Database))
                {
                    var dbKey = DirectoryObjectKey.Parse(prms.Database);
                    var refToConvert = new AdmObjectReference();
                    refToConvert.FromDto(new ConcreteDirectoryObjectReferenceDto(dbKey));
                    res.Database = new AdmExchangeConfigurationObjectReference(refToConvert, ExchangeConfigurationObjectReferenceType.MailboxDatabase);
                }
                return res;
            }

            protected override void FromDtoParams(ExchangeMailboxFeatureDto feature, IAdmExchangeMailboxArchiveFeature admFeature)
            {
                var prms = feature.GetParamsAs<ExchangeMailboxFeatureArchiveParamsDto>();

                admFeature.ArchiveName = prms.ArchiveName;
                // The outer converter's adsiConvert is reached through the Convert back reference,
                // since this nested class has no dependency of its own.
                admFeature.ArchiveWarningQuota = Convert.adsiConvert.ToAdmByteQuantifiedSizeKb(prms.WarningQuota);
                admFeature.ArchiveQuota = Convert.adsiConvert.ToAdmByteQuantifiedSizeKb(prms.Quota);
                admFeature.ParametersModificationsEnabled = true;
            }
        }

        private class RetentionHoldFeatureConverter : FeatureConverter<IAdmExchangeMailboxRetentionHoldFeature>
        {
            /// <summary>
            /// Dates go through ConvertToDateTime, so unset dates come out as null; a disabled hold
            /// reports no parameters.
            /// </summary>
            protected override ExchangeMailboxFeatureParamsDto ToDtoParams(IAdmExchangeMailboxRetentionHoldFeature admFeature, IConvertMailParametersContext context)
            {
                if (!admFeature.Enabled)
                {
                    return null;
                }
                return new ExchangeMailboxFeatureRetentionHoldParamsDto
                {
                    StartDate = ExchangeConvert.ConvertToDateTime(admFeature.StartDate),
                    EndDate = ExchangeConvert.ConvertToDateTime(admFeature.EndDate)
                };
            }

            protected override object CreateEnableParams(ExchangeMailboxFeatureDto feature)
            {
                var prms = feature.GetParamsAs<ExchangeMailboxFeatureRetentionHoldParamsDto>();
                if (prms == null)
                {
                    return null;
                }
                return new AdmExchangeEnableRetentionHoldParams
                {
                    StartDate = prms.StartDate,
                    EndDate = prms.EndDate
                };
            }

            /// <summary>
            /// Each date is written with its own modification flag set, followed by the overall
            /// parameters flag.
            /// </summary>
            protected override void FromDtoParams(ExchangeMailboxFeatureDto feature, IAdmExchangeMailboxRetentionHoldFeature admFeature)
            {
                var prms = feature.GetParamsAs<ExchangeMailboxFeatureRetentionHoldParamsDto>();

                admFeature.StartDate = prms.StartDate;
                admFeature.StartDateModificationEnabled = true;

                admFeature.EndDate = prms.EndDate;
                admFeature.EndDateModificationEnabled = true;

                admFeature.ParametersModificationsEnabled = true;
            }
        }

        private class LitigationHoldFeatureConverter : FeatureConverter<IAdmExchangeMailboxLitigationHoldFeature2>
        {
            /// <summary>
            /// Normalizes stored values for display: a minimum start date, an empty owner and a
            /// zero duration all become null. A duration of 365 days passes through while 0 is
            /// shown as no duration.
            /// </summary>
            protected override ExchangeMailboxFeatureParamsDto ToDtoParams(IAdmExchangeMailboxLitigationHoldFeature2 admFeature, IConvertMailParametersContext context)
            {
                if (!admFeature.Enabled)
                {
                    return null;
                }

                var startDate = ExchangeConvert.ConvertToDateTime(admFeature.StartDate);
                if (startDate == DateTime.MinValue)
                {
                    startDate = null;
                }

                var owner = admFeature.Owner;
                if (string.IsNullOrEmpty(owner))
                {
                    owner = null;
                }

                var durationDays = (int?)admFeature.DurationDays;
                if (durationDays == 0)
                {
                    durationDays = null;
                }

                return new ExchangeMailboxFeatureLitigationHoldParamsDto
                {
                    StartDate = startDate,
                    StartedBy = owner,
                    Note = admFeature.Comment,
                    Url = admFeature.Url,
                    DurationDays = durationDays,
                };
            }

            /// <summary>
            /// A missing duration becomes 0 in the enable parameters, the value the reader turns
            /// back into null.
            /// </summary>
            protected override object CreateEnableParams(ExchangeMailboxFeatureDto feature)
            {
                var prms = feature.GetParamsAs<ExchangeMailboxFeatureLitigationHoldParamsDto>();
                if (prms == null)
                {
                    return null;
                }
                return new AdmExchangeEnableLitigationHoldParams
                {
                    Url = prms.Url,
                    Comment = prms.Note,
                    DurationDays = prms.DurationDays ?? 0
                };
            }

            /// <summary>
            /// Comment, URL and duration are each written with their own modification flag set; a
            /// null duration is written as 0.
            /// </summary>
            protected override void FromDtoParams(ExchangeMailboxFeatureDto feature, IAdmExchangeMailboxLitigationHoldFeature2 admFeature)
            {
                var prms = feature.GetParamsAs<ExchangeMailboxFeatureLitigationHoldParamsDto>();

                admFeature.Comment = prms.Note;
                admFeature.CommentModificationEnabled = true;

                admFeature.Url = prms.Url;
                admFeature.UrlModificationEnabled = true;

                admFeature.DurationDays = prms.DurationDays ?? 0;
                admFeature.DurationDaysModificationEnabled = true;

                admFeature.ParametersModificationsEnabled = true;
            }
        }
        #endregion

        #region Mail Flow
        /// <summary>
        /// Reads delivery options, delivery restrictions, size limits and moderation into one DTO.
        /// A forwarding address stored as a custom id of type ExternalSmtpAddress is shown as an
        /// email target, and any other reference as a directory object target. Accept-from is
        /// collapsed into one of three modes based on the list and the sender authentication flag.
        /// </summary>
        private ExchangeMailFlowParameters ConvertFromAdmMailFlowSettings(IAdmExchangeMailFlowSettings admMailFlowSettings)
        {
            var result = new ExchangeMailFlowParameters();

            var admDeliveryOptions = admMailFlowSettings.DeliveryOptions;
            var deliveryOptions = new ExchangeDeliveryOptionsDto();
            var forwardingAddress = admDeliveryOptions.ForwardingAddress != null
                ? AdmObjectReference.ToAdmObjectReference(admDeliveryOptions.ForwardingAddress)
                : null;
            ExchangeForwardToDto forwardTo = null;
            if (forwardingAddress != null)
            {
                AdmObjectReferenceCustomId customId = default;
                // The custom-id type string is the marker written by ModifyAdmMailFlowSettings for
                // email forwarding; the checks run in order so TryParse is attempted only on a
                // non-empty id.
                if (!string.IsNullOrEmpty(forwardingAddress.UnknownObjectId)
                    && AdmObjectReferenceCustomId.TryParse(forwardingAddress.UnknownObjectId, out customId)
                    && customId.IdType == "ExternalSmtpAddress")
                {
                    forwardTo = new ExchangeForwardToEmailDto
                    {
                        Email = customId.Id,
                        KeepCopy = admDeliveryOptions.DeliverToMailboxAndForward
                    };
                }
                else
                {
                    forwardTo = new ExchangeForwardToObjectDto
                    {
                        Object = ConvertFromAdmObjectReference(forwardingAddress),
                        KeepCopy = admDeliveryOptions.DeliverToMailboxAndForward
                    };
                }
            }
            // The forward target is wrapped even when there is none, so the DTO states no
            // forwarding explicitly.
            deliveryOptions.ForwardTo = new NullableValueDto<ExchangeForwardToDto>(forwardTo);
            deliveryOptions.RecipientLimits = admDeliveryOptions.RecipientLimits;
            result.DeliveryOptions = deliveryOptions;

            var admDeliveryRestrictions = admMailFlowSettings.MessageDeliveryRestrictions;
            ExchangeAcceptFromValueDto acceptFrom;
            // An empty accept list gives Known when sender authentication is required and All
            // otherwise; a non-empty list gives Specific whatever the authentication flag is.
            if (admDeliveryRestrictions.AcceptMessagesOnlyFrom.Count == 0)
            {
                acceptFrom = new ExchangeAcceptFromValueDto
                {
                    Type = admDeliveryRestrictions.RequireSenderAuthentication
                        ? ExchangeAcceptFromType.Known
                        : ExchangeAcceptFromType.All
                };
            }
            else
            {
                acceptFrom = new ExchangeAcceptFromValueDto
                {
                    Type = ExchangeAcceptFromType.Specific,
                    Objects = ConvertFromAdmObjectReferences(admDeliveryRestrictions.AcceptMessagesOnlyFrom)
                };
            }
            result.MessageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictions
            {
                AcceptFrom = acceptFrom,
                RejectFrom = new ExchangeDirectoryObjectsValueDto
                {
                    Objects = ConvertFromAdmObjectReferences(admDeliveryRestrictions.RejectMessagesFrom)
                }
            };

            var admSizeRestrictions = admMailFlowSettings.MessageSizeRestrictions;
            // Limits are converted with GetKBytes into kilobyte LargeInteger values, and a missing
            // limit stays null.
            result.MessageSizeRestrictions = new ExchangeMessageSizeRestrictions
            {
                MaxReceiveSize = admSizeRestrictions.MaxReceiveSize != null ? new Web.Core.Directory.LargeInteger(admSizeRestrictions.MaxReceiveSize.GetKBytes()) : null,
                MaxSendSize = admSizeRestrictions.MaxSendSize != null ? new Web.Core.Directory.LargeInteger(admSizeRestrictions.MaxSendSize.GetKBytes()) : null
            };

            var admModeration = admMailFlowSettings.MessageModeration;
            result.MessageModeration = new ExchangeMessageModerationDto
            {
                ModerationEnabled = admModeration.ModerationEnabled,
                ModeratedBy = new ExchangeDirectoryObjectsValueDto
                {
                    Objects = ConvertFromAdmObjectReferences(admModeration.ModeratedBy)
                },
                BypassModerationFrom = new ExchangeDirectoryObjectsValueDto
                {
                    Objects = ConvertFromAdmObjectReferences(admModeration.BypassModerationFrom)
                },
                SendModerationNotificationType = admModeration.SendModerationNotificationType
            };

            return result;
        }

        /// <summary>
        /// Applies each mail flow section present in the DTO and leaves absent sections alone.
        /// Reference lists are rebuilt and assigned back, size limits are written only when their
        /// modification flags are set, and a forwarding target that is neither an object nor an
        /// email clears forwarding.
        /// </summary>
        private void ModifyAdmMailFlowSettings(
            IAdmExchangeMailFlowSettings admMailFlowSettings,
            ExchangeMailFlowParameters mailFlowSettings)
        {
            if (mailFlowSettings == null)
            {
                return;
            }


            var deliveryOptions = mailFlowSettings.DeliveryOptions;
            if (deliveryOptions != null)
            {
                var admDeliveryOptions = admMailFlowSettings.DeliveryOptions;

                if (deliveryOptions.ForwardTo != null)
                {
                    if (deliveryOptions.ForwardTo.Value is ExchangeForwardToObjectDto objectForwardingAddress)
                    {
                        admDeliveryOptions.ForwardingAddress = ConvertToAdmObjectRef(objectForwardingAddress.Object);
                        admDeliveryOptions.DeliverToMailboxAndForward = objectForwardingAddress.KeepCopy;
                    }
                    else if (deliveryOptions.ForwardTo.Value is ExchangeForwardToEmailDto emailForwardingAddress)
                    {
                        // An email target is stored as a custom-id reference tagged
                        // ExternalSmtpAddress, the form ConvertFromAdmMailFlowSettings recognizes
                        // on read.
                        admDeliveryOptions.ForwardingAddress =
                            AdmObjectReference.CreateFromCustomId(
                                new AdmObjectReferenceCustomId("ExternalSmtpAddress", emailForwardingAddress.Email).ToString());
                        admDeliveryOptions.DeliverToMailboxAndForward = emailForwardingAddress.KeepCopy;
                    }
                    else
                    {
                        // A wrapped null or any other target type clears forwarding and also turns
                        // off keeping a copy.
                        admDeliveryOptions.ForwardingAddress = null;
                        admDeliveryOptions.DeliverToMailboxAndForward = false;
                    }
                }

                var recipientLimits = deliveryOptions.RecipientLimits;
                if (recipientLimits.HasValue)
                {
                    admDeliveryOptions.RecipientLimits = deliveryOptions.RecipientLimits.Value;
                }
            }

            var msgDeliveryRestrictions = mailFlowSettings.MessageDeliveryRestrictions;
            if (msgDeliveryRestrictions != null)
            {
                var admMsgDeliveryRestrictions = admMailFlowSettings.MessageDeliveryRestrictions;

                if (msgDeliveryRestrictions.AcceptFrom != null)
                {
                    var acceptMessagesOnlyFromRef = admMsgDeliveryRestrictions.AcceptMessagesOnlyFrom;
                    // All and Known empty the accept list entirely, well-known principals
                    // included, while Specific rebuilds it and keeps them; an unknown type throws
                    // before the list is assigned back.
                    switch (msgDeliveryRestrictions.AcceptFrom.Type)
                    {
                        case ExchangeAcceptFromType.All:
                            admMsgDeliveryRestrictions.RequireSenderAuthentication = false;
                            acceptMessagesOnlyFromRef.Clear();
                            break;
                        case ExchangeAcceptFromType.Known:
                            admMsgDeliveryRestrictions.RequireSenderAuthentication = true;
                            acceptMessagesOnlyFromRef.Clear();
                            break;
                        case ExchangeAcceptFromType.Specific:
                            admMsgDeliveryRestrictions.RequireSenderAuthentication = false;
                            ModifyObjectReferenceCollection(acceptMessagesOnlyFromRef, msgDeliveryRestrictions.AcceptFrom.Objects);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    admMsgDeliveryRestrictions.AcceptMessagesOnlyFrom = acceptMessagesOnlyFromRef;
                }

                if (msgDeliveryRestrictions.RejectFrom != null)
                {
                    var rejectMessagesFrom = admMsgDeliveryRestrictions.RejectMessagesFrom;
                    ModifyObjectReferenceCollection(rejectMessagesFrom, msgDeliveryRestrictions.RejectFrom.Objects);
                    admMsgDeliveryRestrictions.RejectMessagesFrom = rejectMessagesFrom;
                }
            }

            var messageModeration = mailFlowSettings.MessageModeration;
            if (messageModeration != null)
            {
                var admMessageModeration = admMailFlowSettings.MessageModeration;
                if (messageModeration.ModerationEnabled.HasValue)
                {
                    admMessageModeration.ModerationEnabled = messageModeration.ModerationEnabled.Value;
                }

                if (messageModeration.ModeratedBy != null)
                {
                    var moderatedByRef = admMessageModeration.ModeratedBy;
                    ModifyObjectReferenceCollection(moderatedByRef, messageModeration.ModeratedBy.Objects);
                    admMessageModeration.ModeratedBy = moderatedByRef;
                }

                if (messageModeration.BypassModerationFrom != null)
                {
                    var bypassModerationFromRef = admMessageModeration.BypassModerationFrom;
                    ModifyObjectReferenceCollection(bypassModerationFromRef, messageModeration.BypassModerationFrom.Objects);
                    admMessageModeration.BypassModerationFrom = bypassModerationFromRef;
                }

                if (messageModeration.SendModerationNotificationType.HasValue)
                {
                    admMessageModeration.SendModerationNotificationType = messageModeration.SendModerationNotificationType.Value;
                }
            }

            var msgSizeRestrictions = mailFlowSettings.MessageSizeRestrictions;
            if (msgSizeRestrictions != null)
            {
                var admMsgSizeRestrictions = admMailFlowSettings.MessageSizeRestrictions;

                if (msgSizeRestrictions.MaxReceiveSizeModificationEnabled)
                {
                    // With the flag set, a null size is passed as null to the converter; without
                    // the flag the stored limit is left as it is.
                    admMsgSizeRestrictions.MaxReceiveSize = adsiConvert.ToAdmByteQuantifiedSizeKb(msgSizeRestrictions.MaxReceiveSize?.ToLong());
                }

                if (msgSizeRestrictions.MaxSendSizeModificationEnabled)
                {
                    admMsgSizeRestrictions.MaxSendSize = adsiConvert.ToAdmByteQuantifiedSizeKb(msgSizeRestrictions.MaxSendSize?.ToLong());
                }
            }
        }
        #endregion

        #region Proxy Addresses

        /// <summary>
        /// Builds a UM address collection that replaces the stored values. Each DTO is converted by
        /// ConvertToAdmProxyAddress and cast to the UM address type, so every entry must be an Eum
        /// DTO; a null array gives an empty replacing collection.
        /// </summary>
        private static AdmExchangeUMProxyAddressModificationCollection ConvertToAdmUmProxyAddresses(ExchangeProxyAddressUMDto[] umProxyAddresses)
        {
            var result = new AdmExchangeUMProxyAddressModificationCollection
            {
                OverrideOldValues = true
            };

            if (umProxyAddresses != null)
            {
                foreach (var dto in umProxyAddresses)
                {
                    result.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, (AdmExchangeUMProxyAddress)ConvertToAdmProxyAddress(dto));
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces the whole address list. OverrideOldValues is off while the list is cleared and
        /// refilled and on again before the collection is assigned back, so the assigned collection
        /// carries the replace setting. A null array writes an empty list.
        /// </summary>
        private static void ModifyAdmProxyAddresses(IAdmExchangeMailParameters admParameters, ExchangeProxyAddressDto[] proxyAddresses)
        {
            var addressesRef = admParameters.EmailAddresses;

            addressesRef.OverrideOldValues = false;
            addressesRef.Clear();

            if (proxyAddresses != null)
            {
                foreach (var addressDto in proxyAddresses)
                {
                    addressesRef.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, ConvertToAdmProxyAddress(addressDto));
                }
            }

            addressesRef.OverrideOldValues = true;
            admParameters.EmailAddresses = addressesRef;
        }

        /// <summary>
        /// An empty collection gives null rather than an empty array, unlike the UM variant below.
        /// </summary>
        private static ExchangeProxyAddressDto[] ConvertFromAdmProxyAddresses(IAdmExchangeProxyAddressModificationCollection admProxyAddresses, bool eumAddressesAllowed)
        {
            int count = admProxyAddresses.Count;

            if (count == 0)
            {
                return null;
            }

            var addresses = new ExchangeProxyAddressDto[count];

            for (int i = 0; i < count; i++)
            {
                addresses[i] = ConvertFromAdmProxyAddress(admProxyAddresses.GetAddress(i, out _), eumAddressesAllowed);
            }

            return addresses;
        }

        /// <summary>
        /// An empty collection gives an empty array. Each address is read with UM conversion
        /// allowed and cast to the UM DTO, so the collection is expected to hold only EUM
        /// addresses.
        /// </summary>
        private static ExchangeProxyAddressUMDto[] ConvertFromAdmUmProxyAddresses(IAdmExchangeUMProxyAddressModificationCollection admUmProxyAddressCollection)
        {
            int count = admUmProxyAddressCollection.Count;

            var res = new ExchangeProxyAddressUMDto[count];

            for (int i = 0; i < count; i++)
            {
                res[i] = (ExchangeProxyAddressUMDto)ConvertFromAdmProxyAddress(admUmProxyAddressCollection.GetAddress(i, out _), true);
            }

            return res;
        }

        /// <summary>
        /// Chooses the DTO subtype from the address type and, for non-SMTP, non-EUM types, from the
        /// prefix, compared without regard to case. EUM addresses become UM DTOs only when allowed;
        /// otherwise they keep their raw prefix and address. Primary and validity are copied for
        /// every address, with the validity message discarded.
        /// </summary>
        private static ExchangeProxyAddressDto ConvertFromAdmProxyAddress(IAdmExchangeProxyAddress admExchangeProxyAddress, bool eumAddressesAllowed)
        {
            ExchangeProxyAddressDto res;
            var type = admExchangeProxyAddress.AddressType;
            switch (type)
            {
                case ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP:
                    res = new ExchangeProxyAddressSmtpDto
                    {
                        Address = admExchangeProxyAddress.Address
                    };
                    break;
                case ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_EUM:
                    // The cast happens before the allowed check, so an EUM address must implement
                    // the UM interface even when it ends up as a custom DTO.
                    var umProxyAddress = (IAdmExchangeUMProxyAddress)admExchangeProxyAddress;
                    if (eumAddressesAllowed)
                    {
                        res = new ExchangeProxyAddressUMDto
                        {
                            Extension = umProxyAddress.Extension,
                            PhoneContext = umProxyAddress.PhoneContext,
                        };
                    }
                    else
                    {
                        res = new ExchangeProxyAddressCustomDto
                        {
                            Prefix = umProxyAddress.Prefix,
                            Address = umProxyAddress.Address
                        };
                    }
                    break;
                default:
                    // "sip" and "SIP" both match here, so a lower-case prefix is still shown as a
                    // SIP address.
                    if (StringComparer.OrdinalIgnoreCase.Equals(admExchangeProxyAddress.Prefix, sipPrefix))
                    {
                        res = new ExchangeProxyAddressSipDto
                        {
                            Address = admExchangeProxyAddress.Address
                        };
                    }
                    else if (StringComparer.OrdinalIgnoreCase.Equals(admExchangeProxyAddress.Prefix, x500Prefix))
                    {
                        res = new ExchangeProxyAddressX500Dto
                        {
                            Address = admExchangeProxyAddress.Address
                        };
                    }
                    else
                    {
                        res = new ExchangeProxyAddressCustomDto
                        {
                            Address = admExchangeProxyAddress.Address,
                            Prefix = admExchangeProxyAddress.Prefix
                        };
                    }
                    break;
            }

            res.Primary = admExchangeProxyAddress.IsPrimary;
            res.IsValid = admExchangeProxyAddress.IsValid(out _);

            return res;
        }

        /// <summary>
        /// Reverses ConvertFromAdmProxyAddress: SIP and X500 DTOs become custom addresses with the
        /// upper-case prefix constants, and any type not listed, including custom, is cast to the
        /// custom DTO. Null input gives null, and the primary flag is copied last.
        /// </summary>
        private static AdmExchangeProxyAddress ConvertToAdmProxyAddress(ExchangeProxyAddressDto proxyAddress)
        {
            if (proxyAddress is null)
            {
                return null;
            }

            AdmExchangeProxyAddress res;
            switch (proxyAddress.AddressType)
            {
                case ExchangeEmailAddressType.Smtp:
                    res = new AdmExchangeSmtpProxyAddress(((ExchangeProxyAddressSmtpDto)proxyAddress).Address);
                    break;

                case ExchangeEmailAddressType.Eum:
                    var umAddress = (ExchangeProxyAddressUMDto)proxyAddress;
                    res = new AdmExchangeUMProxyAddress(umAddress.Extension, umAddress.PhoneContext);
                    break;

                case ExchangeEmailAddressType.Sip:
                    var sipAddress = (ExchangeProxyAddressSipDto)proxyAddress;
                    res = new AdmExchangeCustomProxyAddress(sipPrefix, sipAddress.Address);
                    break;

                case ExchangeEmailAddressType.X500:
                    var x500Address = (ExchangeProxyAddressX500Dto)proxyAddress;
                    res = new AdmExchangeCustomProxyAddress(x500Prefix, x500Address.Address);
                    break;

                default:
                    var customAddress = (ExchangeProxyAddressCustomDto)proxyAddress;
                    res = new AdmExchangeCustomProxyAddress(customAddress.Prefix, customAddress.Address);
                    break;
            }

            res.IsPrimary = proxyAddress.Primary;
            return res;
        }

        /// <summary>
        /// An empty or null string gives null, which clears the external address; anything else is
        /// parsed into a typed proxy address.
        /// </summary>
        private static AdmExchangeProxyAddress ConvertToAdmExternalAddress(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            return AdmExchangeProxyAddress.Parse(value);
        }

        /// <summary>
        /// SMTP addresses are returned as the bare address and other types through ToString; null
        /// gives an empty string rather than null.
        /// </summary>
        private static string ConvertFromAdmExternalAddress(IAdmExchangeProxyAddress address)
        {
            if (address is null)
            {
                return string.Empty;
            }

            if (address.AddressType == ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP)
            {
                return address.Address;
            }

            return address.ToString();
        }

        /// <summary>
        /// Prefixes written for SIP and X500 addresses, and matched on read without regard to case.
        /// </summary>
        private const string x500Prefix = "X500";
        private const string sipPrefix = "SIP";
        #endregion

        #region Mobile devices
        /// <summary>
        /// Applies device changes by matching DeviceId between the stored devices and the requested
        /// changes. Each field is written only when supplied and different from the stored value.
        /// If several changes share a DeviceId, they are applied in array order and the last
        /// supplied value for a field wins.
        /// </summary>
        private static void UpdateExchangeMobileDevices(
            IAdmExchangeMailboxActiveSyncFeature admActiveSyncFeature,
            ExchangeMobileDeviceModsDto[] mobileDevices)
        {
            IAdmExchangeMobileDeviceCollection mobileDevicesSettings;
            try
            {
                // The device collection is only on the second ActiveSync interface; any failure
                // here, the cast included, is reported as ServiceNotSupportFeatureException.
                mobileDevicesSettings = ((IAdmExchangeMailboxActiveSyncFeature2)admActiveSyncFeature).MobileDevices;
            }
            catch (Exception)
            {
                throw new ServiceNotSupportFeatureException();
            }

            if (mobileDevicesSettings != null)
            {
                // Devices are fetched by index through GetItemByIndex for positions 0 to Count -
                // 1.
                foreach (IAdmExchangeMobileDevice device in Enumerable.Range(0, mobileDevicesSettings.Count).Select(mobileDevicesSettings.GetItemByIndex))
                {
                    foreach (var updateDevice in mobileDevices)
                    {
                        if (device.DeviceId == updateDevice.DeviceId)
                        {
                            if (updateDevice.DeviceAccessState != null && device.DeviceAccessState != updateDevice.DeviceAccessState.GetValueOrDefault())
                            {
                                device.DeviceAccessState = updateDevice.DeviceAccessState.Value;
                            }
                            if (updateDevice.WipeStatus != null && device.WipeStatus != updateDevice.WipeStatus.GetValueOrDefault())
                            {
                                device.WipeStatus = updateDevice.WipeStatus.Value;
                            }
                            if (updateDevice.IsWaitingForDeletion != null && device.IsWaitingForDeletion != updateDevice.IsWaitingForDeletion.GetValueOrDefault())
                            {
                                device.IsWaitingForDeletion = updateDevice.IsWaitingForDeletion.Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies every stored device into a DTO in collection order; the applied policy is shown
        /// as its display name and left unset when the device has none.
        /// </summary>
        public ExchangeMobileDeviceDto[] ConvertMobileDevices(IAdmExchangeMobileDeviceCollection mobileDevices)
        {
            if (mobileDevices is null)
            {
                throw new ArgumentNullException(nameof(mobileDevices));
            }

            var res = new List<ExchangeMobileDeviceDto>();
            foreach (IAdmExchangeMobileDevice device in Enumerable.Range(0, mobileDevices.Count).Select(mobileDevices.GetItemByIndex))
            {
                var deviceDto = new ExchangeMobileDeviceDto
                {
                    DeviceId = device.DeviceId,
                    DeviceType = device.DeviceType,
                    DeviceFriendlyName = device.DeviceFriendlyName,
                    DeviceModel = device.DeviceModel,
                    DevicePhoneNumber = device.DevicePhoneNumber,
                    DeviceMobileOperator = device.DeviceMobileOperator,
                    DeviceImei = device.DeviceImei,
                    DeviceOS = device.DeviceOS,
                    DeviceOSLanguage = device.DeviceOSLanguage,
                    DeviceUserAgent = device.DeviceUserAgent
                };
                if (device.DevicePolicyApplied != null)
                {
                    deviceDto.DevicePolicyApplied = device.DevicePolicyApplied.GetDisplayName(service.ServiceContext, false);
                }
                deviceDto.DevicePolicyApplicationStatus = device.DevicePolicyApplicationStatus;
                deviceDto.LastPolicyUpdateTime = device.LastPolicyUpdateTime;
                deviceDto.ClientType = device.ClientType;
                deviceDto.ClientVersion = device.ClientVersion;
                deviceDto.DeviceAccessState = device.DeviceAccessState;
                deviceDto.DeviceAccessStateLastCommitted = device.DeviceAccessStateLastCommitted;
                deviceDto.DeviceAccessStateReason = device.DeviceAccessStateReason;
                deviceDto.WipeStatus = device.WipeStatus;
                deviceDto.WipeStatusLastCommitted = device.WipeStatusLastCommitted;
                deviceDto.IsWaitingForDeletion = device.IsWaitingForDeletion;
                deviceDto.FirstSyncTime = device.FirstSyncTime;
                deviceDto.LastSuccessSync = device.LastSuccessSync;
                deviceDto.NumberOfFoldersSynced = device.NumberOfFoldersSynced;

                res.Add(deviceDto);
            }

            return res.ToArray();
        }
        #endregion

        #region Common methods

        /// <summary>
        /// Rebuilds an interop reference collection from the requested list while keeping the
        /// well-known security principals already stored, which the readers hide from clients. With
        /// stored [W, U], where W is well known, and requested [V, W], the result is [W, V]: W is
        /// kept, U is dropped, V is appended and the requested W is skipped because its SID is
        /// already kept. A null request leaves the collection untouched.
        /// </summary>
        private void ModifyObjectReferenceCollection(
            IAdmObjectReferenceModificationCollection admObjectReferences,
            ExchangeObjectReferenceDto[] objectReferences)
        {
            if (objectReferences is null)
            {
                return;
            }

            // Kept principals and their SIDs are collected before Clear, because Clear removes
            // them from the collection being read.
            var wellKnownReferences = new List<IAdmObjectReference>();
            var wellKnownSids = new List<string>();
            for (int i = 0; i < admObjectReferences.Count; i++)
            {
                var reference = admObjectReferences.GetItem(i, out _);
                if (IsWellKnownSecurityPrincipal(reference))
                {
                    wellKnownReferences.Add(reference);
                    wellKnownSids.Add(reference.ObjectSid);
                }
            }

            admObjectReferences.Clear();
            foreach (var reference in wellKnownReferences)
            {
                admObjectReferences.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, reference);
            }

            foreach (var reference in ConvertToAdmObjectReferenceArray(objectReferences))
            {
                // Requested references without a SID are appended without a duplicate check; only
                // SIDs already kept as well-known are filtered out.
                if (string.IsNullOrEmpty(reference.ObjectSid) || !wellKnownSids.Contains(reference.ObjectSid))
                {
                    admObjectReferences.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, reference);
                }
            }
        }

        /// <summary>
        /// Array version used for mailbox rights: keeps the well-known principals from the current
        /// array and appends every requested reference, reusing a stored reference object when one
        /// matches. Unlike the collection overload, it does not skip requested references whose SID
        /// is already kept.
        /// </summary>
        private IAdmObjectReference[] ModifyObjectReferenceCollection(
            IAdmObjectReference[] admObjectReferences,
            ExchangeObjectReferenceDto[] objectReferences)
        {
            var admObjectReferencesCollection = new List<IAdmObjectReference>();
            foreach (var reference in admObjectReferences)
            {
                if (IsWellKnownSecurityPrincipal(reference))
                {
                    admObjectReferencesCollection.Add(reference);
                }
            }

            foreach (var dto in objectReferences)
            {
                var admReference = ToAdmObjectRefSafe(dto, admObjectReferences);
                admObjectReferencesCollection.Add(admReference);
            }


            return admObjectReferencesCollection.ToArray();
        }

        /// <summary>
        /// For a concrete reference keyed by GUID, SID or DN, returns the stored reference that
        /// matches on that key, so the existing entry's object is reused; other keys and external
        /// references get the newly built reference.
        /// </summary>
        private IAdmObjectReference ToAdmObjectRefSafe(ExchangeObjectReferenceDto exchangeObjectRef, IAdmObjectReference[] currentValues)
        {
            var toConvert = ConvertToAdmObjectRef(exchangeObjectRef);

            if (!(exchangeObjectRef.Reference is ConcreteDirectoryObjectReferenceDto concreteRef))
            {
                return toConvert;
            }

            IEqualityComparer<AdmObjectReference> comparer;
            // The comparer follows the kind of key the client sent, so a SID-keyed request matches
            // a stored entry by SID even if its GUID was not loaded.
            switch (concreteRef.Id)
            {
                case GuidDirectoryObjectKey _:
                    comparer = AdmObjectReferenceEqualityComparer.GuidComparer;
                    break;
                case SidDirectoryObjectKey _:
                    comparer = AdmObjectReferenceEqualityComparer.SidComparer;
                    break;
                case DNDirectoryObjectKey _:
                    comparer = AdmObjectReferenceEqualityComparer.DNComparer;
                    break;
                default:
                    return toConvert;
            }

            foreach (var prevValue in currentValues)
            {
                var prevValueCast = AdmObjectReference.ToAdmObjectReference(prevValue);
                if (comparer.Equals(prevValueCast, toConvert))
                {
                    return prevValueCast;
                }
            }


            return toConvert;
        }

        /// <summary>
        /// A null input gives an empty array, so callers can iterate the result without a check.
        /// </summary>
        private IAdmObjectReference[] ConvertToAdmObjectReferenceArray(ExchangeObjectReferenceDto[] objectReferences)
        {
            if (objectReferences is null)
            {
                return Array.Empty<IAdmObjectReference>();
            }

            int count = objectReferences.Length;
            var result = new IAdmObjectReference[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = ConvertToAdmObjectRef(objectReferences[i]);
            }
            return result;
        }

        /// <summary>
        /// External references carry only an identifier and become references with UnknownObjectId
        /// set; any other reference must be a DirectoryObjectReferenceDto for the cast and FromDto
        /// to work.
        /// </summary>
        private AdmObjectReference ConvertToAdmObjectRef(ExchangeObjectReferenceDto objectRef)
        {
            if (objectRef.Reference is ExchangeExternalReferenceDto externalRef)
            {
                return new AdmObjectReference
                {
                    UnknownObjectId = externalRef.Identifier
                };
            }

            var reference = new AdmObjectReference();
            reference.FromDto((DirectoryObjectReferenceDto)objectRef.Reference);
            return reference;
        }

        /// <summary>
        /// Copies the items into an array and hands them to
        /// ConvertFromAdmObjectReferenceCollection, so well-known principals are left out here too;
        /// an empty collection returns an empty array.
        /// </summary>
        public ExchangeObjectReferenceDto[] ConvertFromAdmObjectReferences(IAdmObjectReferenceModificationCollection collection)
        {
            if (collection is null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            int count = collection.Count;
            if (count == 0)
            {
                return Array.Empty<ExchangeObjectReferenceDto>();
            }

            var refs = new IAdmObjectReference[count];
            for (int i = 0; i < count; i++)
            {
                refs[i] = collection.GetItem(i, out _);
            }

            return ConvertFromAdmObjectReferenceCollection(refs);
        }

        /// <summary>
        /// Well-known security principals are skipped, so client lists never show them; the modify
        /// paths keep them for the same reason, since otherwise rebuilding from a client list would
        /// drop them.
        /// </summary>
        public ExchangeObjectReferenceDto[] ConvertFromAdmObjectReferenceCollection(IAdmObjectReference[] collection)
        {
            if (collection is null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            var res = new List<ExchangeObjectReferenceDto>();

            foreach (var admRef in collection)
            {
                if (IsWellKnownSecurityPrincipal(admRef))
                {
                    // Skip
                    continue;
                }
                res.Add(ConvertFromAdmObjectReference(admRef));
            }

            return res.ToArray();
        }

        /// <summary>
        /// References the directory could not resolve are returned as external DTOs with their raw
        /// identifier and whatever object info the service finds; all others use the reference's
        /// own DTO form.
        /// </summary>
        public ExchangeObjectReferenceDto ConvertFromAdmObjectReference(IAdmObjectReference objectReference)
        {
            ExceptionHelper.ThrowIfNull(objectReference, nameof(objectReference));
            if (objectReference.IsUnknown(out var unknownId))
            {
                var info = objectReference.GetReferencedObject(service.ServiceContext);
                return ExchangeObjectReferenceDto.Create(new ExchangeExternalReferenceDto
                {
                    Identifier = unknownId,
                    ObjectInfo = info
                });
            }

            return ExchangeObjectReferenceDto.Create(objectReference.ToDto());
        }
        #endregion

        /// <summary>
        /// A reference counts as well known only when it has a SID and
        /// WellKnownSecurityPrincipalInfo recognizes it; references without a SID never do.
        /// </summary>
        private static bool IsWellKnownSecurityPrincipal(IAdmObjectReference reference)
        {
            if (!string.IsNullOrEmpty(reference.ObjectSid) && WellKnownSecurityPrincipalInfo.IsWellKnown(new Sid(reference.ObjectSid)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A reference with a GUID becomes an id holding the GUID in "D" format plus its display
        /// name. Without a GUID, the Name id type resolves the unknown id through the context,
        /// parsing expansion server ids as legacy DNs first, while the Guid id type gives null. A
        /// null reference also gives null.
        /// </summary>
        private ExchangeConfigObjectIdDto ToExchangeConfigObjectId(
            IAdmObjectReference reference,
            ExchangeConfigurationObjectType type,
            ExchangeConfigObjectIdType identifierType,
            IConvertMailParametersContext context)
        {
            if (reference is null)
            {
                return null;
            }

            // The display name is resolved before the GUID check, yet only the GUID branch uses
            // it; the name branch lets the context build the whole id.
            string displayName = reference.GetDisplayName(service.ServiceContext, false);
            Guid? objectGuid = reference.GetObjectGuid();
            if (objectGuid != null)
            {
                return new ExchangeConfigObjectIdDto(objectGuid.Value.ToString("D", CultureInfo.InvariantCulture), displayName);
            }

            switch (identifierType)
            {
                case ExchangeConfigObjectIdType.Name:
                    var customId = AdmObjectReference.ToAdmObjectReference(reference);
                    var unknownId = (type == ExchangeConfigurationObjectType.ExpansionServer)
                        ? ExtractExpansionServerName(customId.UnknownObjectId)
                        : customId.UnknownObjectId;
                    return context.CreateFromObjectName(unknownId, type);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The Guid id type parses Id with the Guid constructor, so Id must be a well-formed GUID
        /// string; the Name type wraps Id as a custom-id reference. A null identifier gives null.
        /// </summary>
        private static AdmObjectReference FromExchangeConfigObjectId(ExchangeConfigObjectIdDto identifier, ExchangeConfigObjectIdType idType)
        {
            if (identifier is null)
            {
                return null;
            }

            AdmObjectReference admIdentifier = null;
            switch (idType)
            {
                case ExchangeConfigObjectIdType.Guid:
                    admIdentifier = AdmObjectReference.CreateFromGuid(new Guid(identifier.Id));
                    break;
                case ExchangeConfigObjectIdType.Name:
                    admIdentifier = AdmObjectReference.CreateFromCustomId(identifier.Id);
                    break;
            }

            return admIdentifier;
        }

        /// <summary>
        /// Matches a whole string wrapped in html and body tags, case-insensitively and across line
        /// breaks, and captures the body text lazily so whitespace before the closing tag is left
        /// out of group 1.
        /// </summary>
        [GeneratedRegex(@"^\s*<html>\s*<body>\s*(.*?)\s*</body>\s*</html>\s*$", RegexOptions.Singleline | RegexOptions.IgnoreCase)]
        private static partial Regex TrimMailTipTagsExpression();
    }
}
