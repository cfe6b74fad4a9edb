/*
 * Adapts the service's Exchange query object for the web layer. Each public method turns directory
 * object keys into ADS path strings, calls the matching query on the adaptee, and converts the
 * references or versions it returns into DTOs. The adaptee is fetched once from the service when
 * the object is constructed. The query methods trace the start and outcome of each call and
 * rethrow any failure through the context's exception converter, but the mailbox database
 * notification calls the adaptee without tracing or conversion. A null key array becomes a null
 * path array rather than an empty one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Exchange
{
    /// <inheritdoc cref="IAdmExchangeQueries"/>
    [ServiceRegistration(typeof(IExchangeQueries))]
    public class ExchangeQueries : BaseAdsiAdapter<IAdmExchangeQueries>, IExchangeQueries
    {
        /// <summary>
        /// Used only to wrap the database reference returned by GetNextMailboxStorageDatabase in an
        /// IExchangeStorageDatabase adapter.
        /// </summary>
        private readonly IAdmTopAdapterCreator adapterCreator;
        /// <summary>
        /// Turns each object reference returned by the service into a configuration object DTO of
        /// the requested type.
        /// </summary>
        private readonly IExchangeConvert exchangeConvert;

        /// <summary>
        /// A null service throws ArgumentNullException inside GetAdaptee, before exchangeConvert
        /// and adapterCreator are checked.
        /// </summary>
        public ExchangeQueries(IAdaxesService adaxesService, AdmTopAdapterContext context, IExchangeConvert exchangeConvert, IAdmTopAdapterCreator adapterCreator)
            : base(GetAdaptee(adaxesService), context)
        {
            ExceptionHelper.ThrowIfNull(exchangeConvert, nameof(exchangeConvert));
            ExceptionHelper.ThrowIfNull(adapterCreator, nameof(adapterCreator));
            this.exchangeConvert = exchangeConvert;
            this.adapterCreator = adapterCreator;
        }

        /// <summary>
        /// Traces under the adaptee's method name GetUMMailboxPolicy, and types every result as
        /// UMMailboxPolicy.
        /// </summary>
        public ExchangeConfigurationObjectDto[] GetUMMailboxPolicies(DirectoryObjectKey[] objectKeys, bool filterPoliciesByDialPlan)
        {
            var objectPaths = GetObjectPaths(objectKeys);
            // The empty-array fallback lets a null key array be logged as an empty list, since
            // string.Join throws on a null array.
            Context.Logger.Trace(LogStrings.BeginMethodForObjectPathsTemplate, nameof(IAdmExchangeQueries.GetUMMailboxPolicy), string.Join(", ", objectPaths ?? Array.Empty<string>()));
            try
            {
                var adsiResult = Adaptee.GetUMMailboxPolicy(objectPaths, filterPoliciesByDialPlan);
                Context.Logger.Trace(LogStrings.EndMethodSuccess, nameof(IAdmExchangeQueries.GetUMMailboxPolicy));
                return ToExchangeConfigurationObjects(adsiResult, ExchangeConfigurationObjectType.UMMailboxPolicy);
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.EndMethodErrorTemplate, nameof(IAdmExchangeQueries.GetUMMailboxPolicy), ex.Message);
                // Callers receive whatever exception NormalizeException returns, which need not be
                // the one caught.
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Returns the configuration objects of the given type that the service finds for the
        /// objects (all of them for a null key array), each typed as asked. Mailbox databases have
        /// their own queries, so that type throws.
        /// </summary>
        public ExchangeConfigurationObjectDto[] GetConfigurationObjects(ExchangeConfigurationObjectType objType, DirectoryObjectKey[] objectKeys)
        {
            // UM policies take an extra dial-plan flag that the single-argument query shape below
            // cannot carry. They are sent to the dedicated method with filtering turned off.
            if (objType == ExchangeConfigurationObjectType.UMMailboxPolicy)
            {
                return GetUMMailboxPolicies(objectKeys, false);
            }

            // The query is chosen before paths are built or anything is traced. Any type not
            // listed throws NotSupportedException outside the try block, so that exception is
            // neither traced nor normalized.
            Func<string[], IAdmObjectReference[]> query = objType switch
            {
                ExchangeConfigurationObjectType.ManagedFolderMailboxPolicy => Adaptee.GetManagedFolderMailboxPolicies,
                ExchangeConfigurationObjectType.OwaMailboxPolicy => Adaptee.GetOwaMailboxPolicies,
                ExchangeConfigurationObjectType.SharingPolicy => Adaptee.GetSharingPolicies,
                ExchangeConfigurationObjectType.ExpansionServer => Adaptee.GetExpansionServers,
                ExchangeConfigurationObjectType.UMDialPlan => Adaptee.GetExchangeUMDialPlans,
                ExchangeConfigurationObjectType.ActiveSyncMailboxPolicy => Adaptee.GetMobileDevicesMailboxPolicies,
                ExchangeConfigurationObjectType.MobileDeviceMailboxPolicy => Adaptee.GetMobileDevicesMailboxPolicies,
                ExchangeConfigurationObjectType.RoleAssignmentPolicy => Adaptee.GetRoleAssignmentPolicies,
                ExchangeConfigurationObjectType.AddressBookPolicy => Adaptee.GetAddressBookPolicies,
                ExchangeConfigurationObjectType.RetentionPolicy => Adaptee.GetRetentionPolicies,
                _ => throw new NotSupportedException(),
            };

            var objectPaths = GetObjectPaths(objectKeys);
            // Uses the enum name as the logged method name because the query delegate carries no
            // name of its own.
            Context.Logger.Trace(LogStrings.BeginMethodForObjectPathsTemplate, objType.ToString(), string.Join(", ", objectPaths ?? Array.Empty<string>()));
            try
            {
                var adsiResult = query(objectPaths);
                Context.Logger.Trace(LogStrings.EndMethodSuccess, objType.ToString());
                return ToExchangeConfigurationObjects(adsiResult, objType);
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.EndMethodErrorTemplate, objType.ToString(), ex.Message);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Returns null when the service finds nothing for the id. The cast expects the converter
        /// to produce a UmMailboxPolicyDto for this type; any other DTO type throws
        /// InvalidCastException.
        /// </summary>
        public UmMailboxPolicyDto GetUMMailboxPolicy(string id)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));
            return (UmMailboxPolicyDto)GetConfigurationObject(id, ExchangeConfigurationObjectReferenceType.UMMailboxPolicy, ExchangeConfigurationObjectType.UMMailboxPolicy);
        }

        /// <summary>
        /// Runs synchronously and returns a completed task, so a failure is thrown from this call
        /// rather than stored in the task.
        /// </summary>
        public Task<ExchangeVersion[]> GetExchangeServerVersions(DirectoryObjectKey[] objectKeys, bool returnRecipientVersionsOnly)
        {
            var objectPaths = GetObjectPaths(objectKeys);
            Context.Logger.Trace(LogStrings.BeginMethodForObjectPathsTemplate, nameof(IAdmExchangeQueries.GetExchangeServerVersions), string.Join(", ", objectPaths ?? Array.Empty<string>()));
            try
            {
                var adsiResult = Adaptee.GetExchangeServerVersions(objectPaths, returnRecipientVersionsOnly);
                Context.Logger.Trace(LogStrings.EndMethodSuccess, nameof(IAdmExchangeQueries.GetExchangeServerVersions));
                // Each service version value is cast to ExchangeVersion by its numeric value.
                return Task.FromResult(Array.ConvertAll(adsiResult, version => (ExchangeVersion)version));
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.EndMethodErrorTemplate, nameof(IAdmExchangeQueries.GetExchangeServerVersions), ex.Message);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        public Task<MailboxDatabaseDto> GetNextMailboxStorageDatabase(MailboxDatabaseSelectionType selectionType, Guid[] allowedMailboxStorageDatabases, IDirectoryObject admTop)
        {
            if (admTop == null)
            {
                throw new ArgumentNullException(nameof(admTop));
            }
            // admTop must be an adapter that exposes its raw IAdmTop. Any other implementation
            // throws InvalidCastException here, before tracing.
            var admTopAdaptee = ((IRawAdapteeProvider<IAdmTop>)admTop).Adaptee;

            Context.Logger.Trace(LogStrings.BeginMethodForObjectPathsTemplate, $"{nameof(IAdmExchangeQueries)}.{nameof(IAdmExchangeQueries.GetNextMailboxStorageDatabase)}", admTopAdaptee.ADsPath);


            // With no allowed list, null is passed to the service rather than an empty array.
            string[] strAllowedMailboxStorageDatabases = null;
            if (allowedMailboxStorageDatabases != null)
            {
                // The GUIDs are formatted with Guid's default "D" format, with hyphens and no
                // braces.
                strAllowedMailboxStorageDatabases = Array.ConvertAll(allowedMailboxStorageDatabases, item => item.ToString());
            }

            try
            {
                var adsiResult = Adaptee.GetNextMailboxStorageDatabase((ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM)selectionType, strAllowedMailboxStorageDatabases, admTopAdaptee);
                Context.Logger.Trace(LogStrings.EndMethodSuccess, $"{nameof(IAdmExchangeQueries)}.{nameof(IAdmExchangeQueries.GetNextMailboxStorageDatabase)}");
                // Wraps the returned reference in an adapter that shares this object's context,
                // then converts it to a DTO. The context cast holds because the constructor
                // accepts only an AdmTopAdapterContext.
                return Task.FromResult(adapterCreator.Create<IExchangeStorageDatabase>(adsiResult, (AdmTopAdapterContext)Context).ToDatabaseDto());
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.EndMethodErrorTemplate, $"{nameof(IAdmExchangeQueries)}.{nameof(IAdmExchangeQueries.GetNextMailboxStorageDatabase)}", ex.Message);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Reports to the service that storageDatabase was used for targetObject under the given
        /// selection settings. Errors from the service propagate as raised.
        /// </summary>
        public void NotifyMailBoxStorageDataBaseIsUsed(
            MailboxDatabaseSelectionType selectionType, 
            Guid[] allowedMailboxStorageDatabases, 
            IDirectoryObject targetObject, 
            IDirectoryObject storageDatabase)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException(nameof(targetObject));
            }
            if (storageDatabase == null)
            {
                throw new ArgumentNullException(nameof(storageDatabase));
            }

            string[] strAllowedMailboxStorageDatabases = null;
            if (allowedMailboxStorageDatabases != null)
            {
                strAllowedMailboxStorageDatabases = Array.ConvertAll(allowedMailboxStorageDatabases, item => item.ToString());
            }

            var admTopAdaptee = ((IRawAdapteeProvider<IAdmTop>)targetObject).Adaptee;
            // The storage database's raw adaptee must also implement IAdmExchangeStorageDatabase,
            // or the cast throws InvalidCastException.
            var admTopStorage = (IAdmExchangeStorageDatabase)((IRawAdapteeProvider<IAdmTop>)storageDatabase).Adaptee;

            Adaptee.NotifyMailBoxStorageDataBaseIsUsed((ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM)selectionType, strAllowedMailboxStorageDatabases, admTopAdaptee, admTopStorage);
        }

        private static IAdmExchangeQueries GetAdaptee(IAdaxesService adaxesService)
        {
            if (adaxesService == null)
            {
                throw new ArgumentNullException(nameof(adaxesService));
            }
            return adaxesService.GetExchangeQueries();
        }

        /// <summary>
        /// Maps keys to ADS path strings one to one, in order. Null gives null and an empty array
        /// gives an empty array.
        /// </summary>
        private static string[] GetObjectPaths(DirectoryObjectKey[] objectKeys)
        {
            if (objectKeys == null)
            {
                return null;
            }
            var len = objectKeys.Length;
            var result = new string[len];
            for (var i = 0; i < len; ++i)
            {
                result[i] = objectKeys[i].ToAdsPath().ToString();
            }
            return result;
        }

        /// <summary>
        /// Expects a non-null array and converts each reference with the same requested type,
        /// keeping the service's order.
        /// </summary>
        private ExchangeConfigurationObjectDto[] ToExchangeConfigurationObjects(IAdmObjectReference[] objectReferences, ExchangeConfigurationObjectType type)
        {
            var len = objectReferences.Length;
            var result = new List<ExchangeConfigurationObjectDto>(len);

            for (var i = 0; i < len; i++)
            {
                var objectReference = objectReferences[i];
                var configObject = exchangeConvert.ToExchangeConfigurationObject(objectReference, type);
                result.Add(configObject);
            }

            return result.ToArray();
        }

        private ExchangeConfigurationObjectDto GetConfigurationObject(string id, ExchangeConfigurationObjectReferenceType refType, ExchangeConfigurationObjectType objType)
        {
            // The service returning null means no object matched, and that null is passed straight
            // back to the caller.
            var result = Adaptee.GetConfigurationObject(id, refType);
            if (result == null)
            {
                return null;
            }
            return exchangeConvert.ToExchangeConfigurationObject(result, objType);
        }
    }
}
