/*
 * Adapts a directory object's Exchange mail operations for the web layer, generic over the adaptee
 * interface, with IAdmExchangeMailOps as the registered closed type. Recipient state comes from
 * the adaptee's RecipientType. Further details come from the same adaptee viewed through other
 * interfaces via GetAdapteeAs. GetRecipientInfo classifies the recipient from its recipient type,
 * mailbox type, object class and two directory properties. GetPropertiesAsync uses that
 * classification to build an IExchangeProperties through the injected factory, and
 * SetPropertiesAsync writes such an object back through its raw adaptee. Mail-enable, mail-disable
 * and property writes run through ExecuteTaskSafe under an operation name.
 */
using System;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Exchange
{
    /// <inheritdoc cref="IAdmExchangeMailOps" />
    [ServiceRegistration(
        typeof(IExchangeRecipientOps),
        ComponentCloseType = typeof(ExchangeRecipientOps<IAdmExchangeMailOps>))]
    public class ExchangeRecipientOps<TAdaptee> : BaseAdmTopAdapter<TAdaptee>, IExchangeRecipientOps
        where TAdaptee : class, IAdmExchangeMailOps
    {
        /// <summary>
        /// Builds the properties wrapper from the raw mail parameters plus the recipient info and
        /// linked master account gathered in GetPropertiesAsync.
        /// </summary>
        private readonly Func<IAdmExchangeMailParameters, CreateExchangePropertiesParams, IExchangeProperties> propertiesFactory;

        public ExchangeRecipientOps(IAdmTop adaptee, AdmTopAdapterContext context, Func<IAdmExchangeMailParameters, CreateExchangePropertiesParams, IExchangeProperties> propertiesFactory)
            :base(adaptee, context)
        {
            // Not null-checked, unlike the other injected arguments elsewhere in this namespace.
            this.propertiesFactory = propertiesFactory;
        }

        /// <summary>
        /// HasMailbox and IsMailEnabled test different enum values, so a recipient never reports
        /// both as true.
        /// </summary>
        public bool HasMailbox => Adaptee.RecipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED;

        public bool IsMailEnabled => Adaptee.RecipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILENABLED;

        /// <summary>
        /// Requires the adaptee to support IAdmExchangeMailOps2. The location value is cast by its
        /// number.
        /// </summary>
        public ExchangeRecipientLocation RecipientLocation => (ExchangeRecipientLocation)GetAdapteeAs<IAdmExchangeMailOps2>().RecipientLocation;

        public ExchangeVersion ExchangeVersion
        {
            get
            {
                IAdmExchangeRecipientVersion recipientVersion;
                try
                {
                    // If getting the interface or running the ping throws
                    // ServiceNotSupportFeatureException, the version is reported as Unknown
                    // instead of failing.
                    recipientVersion = GetAdapteeAs<IAdmExchangeRecipientVersion>(
                        recipientVersion => recipientVersion.PingIAdmExchangeRecipientVersion());
                }
                catch (ServiceNotSupportFeatureException)
                {
                    return ExchangeVersion.Unknown;
                }
                return (ExchangeVersion)recipientVersion.ExchangeVersion;
            }
        }

        public ExchangeRecipientInfoDto GetRecipientInfo()
        {
            var recipientType = Adaptee.RecipientType;
            // An object that is not a recipient gets a default DTO, and no further adaptee calls
            // are made.
            if (recipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_NONE)
            {
                return new ExchangeRecipientInfoDto();
            }

            // The RecipientLocation and ExchangeVersion properties used below each make their own
            // adaptee calls.
            var adapteeEx = GetAdapteeAs<IAdmExchangeMailOps2>();
            var result =
                new ExchangeRecipientInfoDto()
                {
                    RecipientLocation = RecipientLocation,
                    ExchangeVersion = ExchangeVersion,
                    SyncSourceInfo = adapteeEx.SyncSourceInfo
                };

            switch (recipientType)
            {
                case ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED:
                    var mailboxOps = GetAdapteeAs<IAdmExchangeMailboxOps2>();
                    result.MailboxType = (ExchangeMailboxType)mailboxOps.MailboxType;
                    // A mailbox in the cloud keeps the recipient type of its mailbox type; its
                    // RecipientLocation (ExchangeOnline) tells it apart.
                    switch (result.MailboxType)
                    {
                        case ExchangeMailboxType.User:
                            result.RecipientType = ExchangeRecipientType.UserMailbox;
                            break;

                        case ExchangeMailboxType.Linked:
                            result.RecipientType = ExchangeRecipientType.LinkedMailbox;
                            break;

                        case ExchangeMailboxType.Shared:
                            result.RecipientType = ExchangeRecipientType.SharedMailbox;
                            break;

                        case ExchangeMailboxType.Room:
                            result.RecipientType = ExchangeRecipientType.RoomMailbox;
                            break;

                        case ExchangeMailboxType.Equipment:
                            result.RecipientType = ExchangeRecipientType.EquipmentMailbox;
                            break;

                        // Mailbox types not matched above fall back to UserMailbox.
                        default:
                            result.RecipientType = ExchangeRecipientType.UserMailbox;
                            break;
                    }
                    return result;

                case ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILENABLED:
                    // The class name is compared case-insensitively, so "InetOrgPerson" also
                    // yields MailUser.
                    var className = AdapteeAsTop.Class;
                    if (StringComparer.OrdinalIgnoreCase.Equals(className, "user") ||
                        StringComparer.OrdinalIgnoreCase.Equals(className, "inetOrgPerson"))
                    {
                        result.RecipientType = ExchangeRecipientType.MailUser;
                    }
                    else if (StringComparer.OrdinalIgnoreCase.Equals(className, "contact"))
                    {
                        result.RecipientType = ExchangeRecipientType.MailContact;
                    }
                    else if (StringComparer.OrdinalIgnoreCase.Equals(className, "group"))
                    {
                        // A group is a MailGroup unless adm-DirectoryType is 2 and
                        // adm-AzureGroupType is 1. Only that pair yields UnifiedGroup.
                        var recipientGroupType = ExchangeRecipientType.MailGroup;
                        var directoryType = this.GetPropertyValueCore<int>("adm-DirectoryType", true);
                        if (directoryType == 2)
                        {
                            var groupType = this.GetPropertyValueCore<int>("adm-AzureGroupType", true);
                            if (groupType == 1)
                            {
                                recipientGroupType = ExchangeRecipientType.UnifiedGroup;
                            }
                        }
                        // Any other class leaves RecipientType at its default, while the location,
                        // version and sync info are kept.
                        result.RecipientType = recipientGroupType;
                    }
                    return result;
                // Recipient types other than mailbox-enabled and mail-enabled also get a default
                // DTO.
                default:
                    return new ExchangeRecipientInfoDto();
            }
        }

        public Task<OperationResult> MailEnableAsync(string alias, string mailAddress, string mailAddressType)
        {
            // Only the alias is required. The address and address type are passed on unchecked,
            // and the last argument is always null.
            ExceptionHelper.ThrowIfNullOrEmpty(alias, nameof(alias));
            return ExecuteTaskSafe(
                () => Adaptee.MailEnable(alias, mailAddress, mailAddressType, null), "IAdmExchangeMailOps.MailEnableAsync");
        }

        public Task<OperationResult> MailDisableAsync()
        {
            return ExecuteTaskSafe(
                () => Adaptee.MailDisable(), "IAdmExchangeMailOps.MailDisableAsync");
        }

        public Task<IExchangeProperties> GetPropertiesAsync()
        {
            // A direct cast, so an adaptee without IAdmExchangeMailParametersOps2 throws
            // InvalidCastException here.
            var adaptee = (IAdmExchangeMailParametersOps2)Adaptee;
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, $"{nameof(IAdmExchangeMailParametersOps2)}.GetMailParameters");
            // Recipient info and the linked master account are gathered before the try block, so
            // their failures are not traced or normalized here.
            var recipientInfo = GetRecipientInfo();
            var makeParams = new CreateExchangePropertiesParams()
            {
                RecipientInfo = recipientInfo,
                LinkedMasterAccount = recipientInfo.RecipientType == ExchangeRecipientType.LinkedMailbox ? GetLinkedMasterAccount() : null,
                Object = this.As<IDirectoryObject>()
            };
            try
            {
                var admProps = adaptee.GetMailParameters(ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_GET_EXCHANGE_PARAMS_FLAGS_NONE);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, $"{nameof(IAdmExchangeMailParametersOps2)}.GetMailParameters");
                return Task.FromResult(propertiesFactory.Invoke(admProps, makeParams));
            }
            catch (DirectoryComException ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, $"{nameof(IAdmExchangeMailParametersOps2)}.GetMailParameters", ex.Message);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        public async Task<OperationResult> SetPropertiesAsync(IExchangeProperties props)
        {
            ExceptionHelper.ThrowIfNull(props, nameof(props));
            // props must expose a raw IAdmExchangeMailParameters, or this cast throws
            // InvalidCastException before anything is written.
            var provider = (IRawAdapteeProvider<IAdmExchangeMailParameters>)props;

            // This interface is obtained outside the delegate given to ExecuteTaskSafe, so a
            // failure here is raised from this method itself.
            var mailParametersOps = GetAdapteeAs<IAdmExchangeMailParametersOps>();

            return await ExecuteTaskSafe(
                    () => mailParametersOps.SetMailParameters(provider.Adaptee, ADM_SET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_SET_EXCHANGE_PARAMS_FLAGS_NONE),
                    $"{nameof(IAdmExchangeMailParametersOps)}.SetMailParametersAsync")
                .ConfigureAwait(false);
        }

        public ExchangePropertyPermission[] GetPropertyPermissions()
        {
            var adsiResult = GetAdapteeAs<IAdmExchangeAllowedOperationsInfo>().GetAllowedExchangeOperations();
            if (adsiResult.Length == 0)
            {
                // An empty service result returns the shared empty array without allocating a
                // list.
                return Array.Empty<ExchangePropertyPermission>();
            }

            var result = new System.Collections.Generic.List<ExchangePropertyPermission>(adsiResult.Length);
            // Operations with no matching ExchangePropertyPermission value are dropped. The rest
            // keep the service's order.
            foreach (var op in adsiResult)
            {
                var propPerm = ToExchangePermission(op);
                if (propPerm != null)
                {
                    result.Add(propPerm.Value);
                }
            }
            return result.ToArray();
        }

        private DirectoryObjectReferenceDto GetLinkedMasterAccount()
        {
            // Only objects of class adm-LinkedMailbox, compared case-insensitively, have a master
            // account. A missing SID value also gives null.
            var className = AdapteeAsTop.Class;
            if (!StringComparer.OrdinalIgnoreCase.Equals(className, "adm-LinkedMailbox"))
            {
                return null;
            }
            var propVal = this.GetPropertyValueCore<byte[]>("msExchMasterAccountSid", false);
            if (propVal == null)
            {
                return null;
            }
            // The SID is read from the byte array starting at offset 0.
            return new ConcreteDirectoryObjectReferenceDto(new Models.SidDirectoryObjectKey(new Adaxes.Adsi.Sid(propVal, 0)));
        }

        private ExchangePropertyPermission? ToExchangePermission(ADM_EXCHANGEOPS_ENUM admOp)
        {
            // The cast is numeric. Enum.IsDefined accepts only values declared in
            // ExchangePropertyPermission, so an undeclared value or combination yields null.
            ExchangePropertyPermission result = (ExchangePropertyPermission)admOp;
            if (!Enum.IsDefined(typeof(ExchangePropertyPermission), result))
            {
                return null;
            }
            return result;
        }
    }
}
