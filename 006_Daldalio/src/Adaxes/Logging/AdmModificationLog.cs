/*
 * Directory object of type adm-ModificationLogInfo that opens the modification log of the object
 * it inspects. Its start and end dates live in a lazily created LogRequestParams. Reading Log
 * builds an AdmLog from those dates, the inspected object's GUID and the current database
 * provider. Pipelined callers get an AdmModificationLogPipelined from CreatePipelinedObject
 * instead.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Logging
{
    [DirectoryObjectType("adm-ModificationLogInfo")]
    public class AdmModificationLog : AdmContainer, IAdmModificationLog
    {
        public AdmModificationLog() { }
        public AdmModificationLog(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        { }

        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }

        #region IAdmModificationLog Members

        /// <summary>
        /// Setting either date marks the parameters modified, because an AdmLog already built keeps
        /// the DateTime values it was given and would not see the change.
        /// </summary>
        public DateTime StartDateTime
        {
            get { return LogRequestParams.StartDateTime; }
            set
            {
                logRequestParamsModified = true;
                LogRequestParams.StartDateTime = value;
            }
        }

        public DateTime EndDateTime
        {
            get { return LogRequestParams.EndDateTime; }
            set
            {
                logRequestParamsModified = true;
                LogRequestParams.EndDateTime = value;
            }
        }

        public IAdmLog Log
        {
            get { return GetLog(); }
        }

        #endregion

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmModificationLogPipelined(this);
        }

        #region Private

        private LogRequestParams LogRequestParams
        {
            get { return logRequestParams ?? (logRequestParams = new LogRequestParams()); }
        }

        /// <summary>
        /// The log is rebuilt when none exists yet or a date was set. The flag is not cleared here,
        /// so once a date has been set, every later read of Log builds a new AdmLog.
        /// </summary>
        private IAdmLog GetLog()
        {
            if (logRequestParamsModified || log == null)
            {
                //Adaxes service always returns it converted to bytes
                LogRequestParams.TargetObjectGuid =
                    new Guid((byte[])Get("adm-InspectedObjectGuid"));

                log = new AdmLog(DbAccessProviderFactory.Instance.GetCurrentProvider(), LogRequestParams);
            }
            return log;
        }
        #endregion

        #region Static Data

        [NonSerialized]
        private AdmLog log;

        [NonSerialized]
        private LogRequestParams logRequestParams;

        [NonSerialized]
        private bool logRequestParamsModified;

        /// <summary>
        /// Links this type to its pipelined counterpart and the interface both implement.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof(AdmModificationLogPipelined), typeof(IAdmModificationLog));
        #endregion
    }
}
