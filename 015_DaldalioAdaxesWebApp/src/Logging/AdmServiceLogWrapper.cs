/*
 * Reads one operation log record from the wrapped service log and turns it into a LogRecordModel.
 * GetLogRecord first obtains the extended log interface through GetIAdmLog2, fetches the record by
 * its GUID string, and then resolves the initiator and the target through Context.ObjectProvider.
 * When a lookup succeeds, the GUID key is swapped for a DN key. When a lookup throws, the key is
 * set to null, so the model is still built.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Utils.Http;

namespace Daldalio.Adaxes.Web.App.Logging
{
    /// <summary>
    /// Wraps admServiceLog.
    /// </summary>
    public class AdmServiceLogWrapper : AdmTopWrapper, IAdmServiceLogWrapper
    {
        /// <summary>
        /// Consulted only to decide whether the target's type is readable, which gates whether the
        /// client may navigate to the target.
        /// </summary>
        readonly IConfigurationRestrictor configurationRestrictor;


        /// <summary>
        /// Initializes a new instance of the <see cref="AdmServiceLogWrapper"/> class.
        /// </summary>
        /// <param name="admTop">A COM object to be wrapped.</param>
        /// <param name="context">A context of the wrapper.</param>
        /// <param name="configurationRestrictor">A configuration restrictor.</param>
        public AdmServiceLogWrapper(
            IAdmTop admTop, 
            AdmTopWrapperContext context, 
            IConfigurationRestrictor configurationRestrictor)
            : base(admTop, context)
        {
            this.configurationRestrictor = configurationRestrictor;
        }


        /// <summary>
        /// Gets a log record with the specified identifier.
        /// </summary>
        /// <param name="id">A log record identifier.</param>
        /// <returns>A single log record.</returns>
        public async Task<LogRecordModel> GetLogRecord(Guid id)
        {
            var adsiAdmLog = (IAdmServiceLog)this.GetWrappedObject();
            var admLog = adsiAdmLog.GeneralLog.Log;
            // Throws NotSupportedException before any record lookup if the service does not
            // provide the extended log interface.
            var admLog2 = this.GetIAdmLog2(admLog);

            var admLogRecord = admLog2.GetLogRecord(id.ToString());
            // A missing record becomes an HTTP 404 rather than a null result.
            if (admLogRecord == null) 
            {
                throw new WebApiException(Strings.LogRecordNotFound_srv, HttpStatusCode.NotFound);
            }

            var admLogRecord2 = (IAdmLogRecord2)admLogRecord;

            string initiatorDisplayName = null;
            
            bool isInitiatorScheduledTask = false;
            DirectoryObjectKey initiatorKey = null;
            
            // Well-known principals take their name straight from the record, skip the directory
            // lookup and leave initiatorKey null.
            if (WellKnownSecurityPrincipalInfo.IsWellKnown(new Sid(admLogRecord.Initiator.Sid)))
            {
                initiatorDisplayName = admLogRecord.Initiator.Name;
            }
            else
            {
                initiatorKey = new GuidDirectoryObjectKey(new Guid(admLogRecord.Initiator.Guid));

                IAdmTopWrapper initiator = null;

                try
                {
                    initiator = await Context.ObjectProvider.GetObjectAsync(initiatorKey);
                }
                catch
                {
                    initiatorKey = null;
                }

                // If the lookup returns null without throwing, the GUID key built above is kept
                // and the display name stays null.
                if (initiator != null)
                {
                    // The DN key and the name from the directory object replace the GUID-based
                    // identity from the record.
                    initiatorKey = new DNDirectoryObjectKey(initiator.GetObjectDN());
                    initiatorDisplayName = initiator.Name.Value;
                    isInitiatorScheduledTask = initiator.Class == "adm-ScheduledTask";
                }
            }


            // The name and type come from the record, so they are still reported when the target
            // object can no longer be loaded.
            DirectoryObjectKey targetObjectKey = new GuidDirectoryObjectKey(new Guid(admLogRecord.TargetObjectGuid));
            string targetObjectName = admLogRecord2.TargetObjectName;
            string targetObjectType = admLogRecord2.TargetObjectType;
            bool isTargetObjectNavigating = false;
            IAdmTopWrapper targetObject = null;

            try
            {
                targetObject = await Context.ObjectProvider.GetObjectAsync(targetObjectKey);
            }
            catch
            {
                targetObjectKey = null;
            }

            if (targetObject != null)
            {
                string targetObjectDN = targetObject.GetObjectDN();
                targetObjectKey = new DNDirectoryObjectKey(targetObjectDN);

                // Navigation is only allowed for types the restrictor reports as readable;
                // otherwise the resolved DN key is still returned.
                if (configurationRestrictor.IsObjectTypeReadable(targetObjectType))
                {
                    // A backend container navigates only if its DN lies under the root domain
                    // naming context. For example, a container inside that naming context yields
                    // true, while one outside it yields false. Every other readable type
                    // navigates.
                    if (targetObjectType == "container" && targetObject.IsBackendObject)
                    {
                        var targetObjectDn = new DN(targetObjectDN);
                        var rootDomainNamingContextDn = new DN(Context.ObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.RootDomainNamingContext));
                        isTargetObjectNavigating = targetObjectDn.IsDescendantOf(rootDomainNamingContextDn);
                    }
                    else
                    {
                        isTargetObjectNavigating = true;
                    }
                }
            }


            OperationTargetObject operationTargetObject = new OperationTargetObject(
                targetObjectKey,
                targetObjectName,
                targetObjectType,
                isTargetObjectNavigating);

            // The cast requires the COM result to be a string array; any other shape throws
            // InvalidCastException.
            string[] operationTypeNames = (string[])admLogRecord.GetOperationTypes();
            var executionLog = Context.AdsiConvert.CreateMessagesFromExecutionLog(admLogRecord.GetExecutionLog());

            var logRecordModel = new LogRecordModel(
                admLogRecord.State,
                admLogRecord.Description,
                admLogRecord.DescriptionXml,
                initiatorKey,
                initiatorDisplayName,
                isInitiatorScheduledTask,
                admLogRecord.Initiator.LogonComputer,
                admLogRecord.StartTime,
                admLogRecord.CompletionTime,
                operationTargetObject,
                admLogRecord.CommandSender,
                operationTypeNames,
                executionLog);

            return logRecordModel;
        }


        /// <summary>
        /// The cast and the ping probe support for the extended interface. Any exception, from
        /// either the cast or the ping, becomes a NotSupportedException that names the service host
        /// and keeps the original exception as its inner exception.
        /// </summary>
        IAdmLog2 GetIAdmLog2(IAdmLog admLog)
        {
            try
            {
                var admLog2 = (IAdmLog2)admLog;
                admLog2.PingIAdmLog2();

                return admLog2;
            }
            catch (Exception ex)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    Common.Resources.Strings.AdaxesServiceNotSupportFeatureTemplate, 
                    Context.Service.DnsHostName);

                throw new NotSupportedException(message, ex);
            }
        }
    }
}
