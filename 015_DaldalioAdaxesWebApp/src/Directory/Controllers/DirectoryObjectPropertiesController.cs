/*
 * Web API controller that returns a directory object's properties as a
 * DirectoryPropertyCollection, either for an existing object or for an unbound child of a given
 * type, and that exports one binary value of a property to blob storage. Both read actions go
 * through GetPropertiesInternal. It always also requests adm-SyncPendingProperties, sets
 * adm-ProtectedFromDeletion from the system flags, and can optionally fill resource-mailbox values
 * from Exchange Online. It then moves pending properties into a separate marker entry and replaces
 * binary values with previews. ExportToBlob picks one binary value by an FNV-32 hash of its bytes.
 */
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Adpath;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Rendering.Models;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    public class DirectoryObjectPropertiesController : DirectoryControllerBase
    {
        public DirectoryObjectPropertiesController(
            IDirectoryObjectProvider directoryObjectProvider,
            IAppConfigurationRestrictor configurationRestrictor,
            IBinaryUtils binaryUtils,
            IDirectorySchemaOps schemaOps,
            IBlobStorage blobStorage)
            : base(directoryObjectProvider, configurationRestrictor)
        {
            // All three dependencies are required; a null one fails construction with
            // ArgumentNullException instead of failing at first use.
            this.binaryUtils = binaryUtils ?? throw new ArgumentNullException(nameof(binaryUtils));
            this.schemaOps = schemaOps ?? throw new ArgumentNullException(nameof(schemaOps));
            this.blobStorage = blobStorage ?? throw new ArgumentNullException(nameof(blobStorage));
        }

        /// <summary>
        /// Gets collection of properties of specified directory object.
        /// </summary>
        /// <param name="directoryObject">Directory object to check</param>
        /// <param name="properties">Comma separated list of properties which needs to be retrieved</param>
        /// <param name="fetchExchange">Defines if Exchange properties should be fetched if request is async (fetch could be failed)</param>
        [HttpGet]
        public async Task<DirectoryPropertyCollection> GetProperties(
            DirectoryObjectKey directoryObject,
            [FromUri]CommaSeparatedStringCollection? properties,
            bool fetchExchange = false)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));

            IDirectoryObject admTop = await GetDirectoryObjectAsync(directoryObject, false);

            return await GetPropertiesInternal(directoryObject, admTop, properties, fetchExchange);
        }

        /// <summary>
        /// Gets default properties of specified directory object's child
        /// </summary>
        /// <param name="directoryObject">Directory object to check</param>
        /// <param name="objectTypeName">Object type name</param>
        /// <param name="properties">Comma separated list of properties which needs to be retrieved</param>
        /// <param name="fetchExchange">Defines if Exchange properties should be fetched if request is async (fetch could be failed)</param>
        [HttpGet]
        [ActionName("DefaultsForObjectType")]
        public async Task<DirectoryPropertyCollection> DefaultsForObjectType(
            DirectoryObjectKey directoryObject,
            string objectTypeName,
            [FromUri]CommaSeparatedStringCollection? properties,
            bool fetchExchange = false)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));

            // The child object takes admTop's place, so the rest of the pipeline runs exactly as
            // it does for GetProperties.
            IDirectoryObject admTop = await TryToCreateUnboundChild(directoryObject, objectTypeName);

            return await GetPropertiesInternal(directoryObject, admTop, properties, fetchExchange);
        }

        /// <summary>
        /// Exports all binary data of property to the blob.
        /// </summary>
        /// <param name="key">Directory object key to check</param>
        /// <param name="property">Property name to get blob info</param>
        /// <param name="hash">Hash calculated on client to find correct blob in a multivalued property</param>
        [HttpGet]
        [ActionName("ExportToBlob")]
        public async Task<string?> ExportToBlob(DirectoryObjectKey key, string property, int hash)
        {
            EnsureThatNotNull(key, nameof(key));
            EnsureThatNotNull(property, nameof(property));

            IDirectoryObject admTop = await GetDirectoryObjectAsync(key);
            object[] propertyValues = await admTop.GetAllPropertyValuesAsync<object>(property);

            // A property with no values, whether null or empty, returns null instead of a blob
            // identifier.
            if (propertyValues.IsNullOrEmpty())
                return null;

            // Values that are not BinaryBlobDto are skipped. The first value whose bytes hash to
            // the given number is chosen, so identical blobs cannot be told apart and the earlier
            // one wins. For example, values [A, B] with hash equal to Fnv32(B.Data) select B.
            BinaryBlobDto? propertyWithNeededHash = Array.Find(propertyValues, x => x is BinaryBlobDto b && Fnv32.GetHash(b.Data) == hash) as BinaryBlobDto;
            if (propertyWithNeededHash is null)
                return null;

            return blobStorage.SaveBlob(propertyWithNeededHash.Data);
        }

        /// <summary>
        /// Tries to fetch Exchange Online properties asynchronously
        /// </summary>
        /// <param name="obj">Object to check for those properties</param>
        /// <param name="requestedProps">Requested properties</param>
        /// <param name="result">Result collection of properties</param>
        private static async Task TryFetchPropertiesFromExchangeOnline(IDirectoryObject obj, HashSet<string> requestedProps, DirectoryPropertyCollection result)
        {
            // Check properties that can be resolved specifically for EXO
            if (!requestedProps.Contains("msExchResourceCapacity") &&
                !requestedProps.Contains("publicDelegates"))
                return;

            // Get mailbox ops
            IExchangeMailboxOps obtainedMailboxOps;
            // An object that cannot be viewed as an Exchange mailbox throws
            // InappropriateDirectoryObjectException here. The exception is swallowed, so the
            // property request still succeeds, just without the Exchange Online values.
            try
            {
                obtainedMailboxOps = obj.As<IExchangeMailboxOps>();
            }
            catch (InappropriateDirectoryObjectException)
            {
                return;
            }

            // Check if EXO exists
            if (obtainedMailboxOps.RecipientLocation != ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_RECIPIENTLOCATION_ONLINE)
                return;

            // Only for resource mailboxes
            if (obtainedMailboxOps.MailboxType != ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_TYPE_LINKEDROOMMAILBOX &&
                obtainedMailboxOps.MailboxType != ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_TYPE_ROOMMAILBOX)
                return;

            // Fetch mailbox parameters
            ExchangeResourceMailboxParameters? mailboxParams = null;
            if (requestedProps.Contains("msExchResourceCapacity"))
            {
                mailboxParams = (ExchangeResourceMailboxParameters)await obtainedMailboxOps.GetMailParametersAsync();
                // A negative capacity becomes an empty value array: capacity 12 gives [12], and -1
                // gives []. Either way, the entry overwrites whatever the directory returned for
                // this key.
                result["msExchResourceCapacity"] = mailboxParams.ResourceCapacity >= 0 ? new object[] { mailboxParams.ResourceCapacity } : Array.Empty<object>();
            }

            // Fetch delegates
            if (requestedProps.Contains("publicDelegates") &&
                obj.DirectoryType == DirectoryType.Exchange)
            {
                // Mailbox parameters are fetched at most once per call; if the capacity was also
                // requested, the object loaded above is reused.
                if (mailboxParams is null)
                    mailboxParams = (ExchangeResourceMailboxParameters)await obtainedMailboxOps.GetMailParametersAsync();

                // When there is no delegate list, any publicDelegates value already read from the
                // directory is left as it is.
                if (mailboxParams.ResourceDelegates is not null)
                {
                    var delegateDns = new List<string>(mailboxParams.ResourceDelegates.Length);
                    foreach (var reference in mailboxParams.ResourceDelegates)
                    {
                        // Only concrete references with a non-null DN are kept, so the output can
                        // be shorter than the delegate list.
                        if (reference is ConcreteDirectoryObjectReferenceDto concreteReference)
                        {
                            var dn = concreteReference.GetObjectDN();
                            if (dn is not null)
                                delegateDns.Add(dn.ToString());
                        }
                    }

                    result["publicDelegates"] = delegateDns.ToArray();
                }
            }
        }

        private async Task<DirectoryPropertyCollection> GetPropertiesInternal(DirectoryObjectKey directoryObject, IDirectoryObject admTop, CommaSeparatedStringCollection? properties, bool fetchExchange)
        {
            // The set is case-insensitive, so "Mail" and "mail" count as one property, both here
            // and in the sync-pending matching below.
            var requestedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (properties is null)
            {
                // A missing list means all properties, written as the "*" wildcard.
                requestedProperties.Add("*");
            }
            else
            {
                requestedProperties.UnionWith(properties);
            }

            // adm-SyncPendingProperties is always requested because it is needed to mark pending
            // values. The flag records whether the caller asked for it too; if not, it is dropped
            // from the output in the loop below.
            var hasAdmSyncPendingProperties = requestedProperties.Contains("adm-SyncPendingProperties");
            if (!hasAdmSyncPendingProperties)
            {
                requestedProperties.Add("adm-SyncPendingProperties");
            }

            var resultProperties = await admTop.GetPropertiesAsync(requestedProperties.ToArray());

            const string SyncPendingPropertiesSpecificKey = "$$syncPendingProperties";

            if (resultProperties.ContainsKey("adm-ProtectedFromDeletion"))
            {
                // When the object has the DontDelete system flag, the returned value is forced to
                // true. This overwrites the first element in place, so the entry must hold at
                // least one value.
                if ((admTop.GetSystemFlags() & SystemFlags.DontDelete) != 0)
                {
                    resultProperties["adm-ProtectedFromDeletion"][0] = true;
                }
            }

            // The Exchange helper matches exact property names, so a "*" request never triggers
            // it. It runs before the filtering below, so Exchange Online values also go through
            // the sync-pending and binary handling.
            if (fetchExchange)
            {
                await TryFetchPropertiesFromExchangeOnline(admTop, requestedProperties, resultProperties);
            }

            var result = new DirectoryPropertyCollection();

            resultProperties.TryGetValue("adm-SyncPendingProperties", out object[]? asyncPendingProperties);
            var asyncPendingPropertiesAdded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Only pending properties the caller named explicitly are reported. For example, if
            // mail and title are requested and adm-SyncPendingProperties returns [title,
            // department], the marker entry becomes [title]. With the "*" wildcard no name
            // matches, so no marker entry is added.
            if (asyncPendingProperties is not null)
            {
                foreach (string syncPendingProp in asyncPendingProperties.Cast<string>())
                {
                    if (requestedProperties.Contains(syncPendingProp))
                    {
                        asyncPendingPropertiesAdded.Add(syncPendingProp);
                    }
                }

                if (asyncPendingPropertiesAdded.Count > 0)
                {
                    result.Add(SyncPendingPropertiesSpecificKey, asyncPendingPropertiesAdded.ToArray<object>());
                }
            }

            foreach (var property in resultProperties)
            {
                if (property.Key.Equals("adm-SyncPendingProperties", StringComparison.OrdinalIgnoreCase)
                    && !hasAdmSyncPendingProperties)
                    continue;

                // A pending property appears only in the marker entry, never with its own value.
                if (asyncPendingPropertiesAdded.Contains(property.Key))
                    continue;

                // Binary attributes are never returned as raw data. Each value is cast to
                // BinaryBlobDto and replaced by a preview built from its bytes, the requesting
                // object key and the property name. The number and order of values stay the same.
                if (schemaOps.GetAttributeSyntax(property.Key).GetValueType() == DirectoryValueType.BinaryData)
                {
                    object[] values = property.Value;
                    var previews = new List<object>(values.Length);
                    for (int i = 0; i < values.Length; i++)
                    {
                        previews.Add(binaryUtils.CreateBlobPreview(((BinaryBlobDto)values[i]).Data, directoryObject, property.Key));
                    }

                    result.Add(property.Key, previews.ToArray());
                }
                else
                {
                    result.Add(property.Key, property.Value);
                }
            }

            return result;
        }

        private readonly IBinaryUtils binaryUtils;
        private readonly IDirectorySchemaOps schemaOps;
        private readonly IBlobStorage blobStorage;
    }
}
