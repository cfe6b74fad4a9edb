/*
 * Serves password self-service reports, mainly from a cache, to the server-side statistics object.
 * GetReport builds the admins report on every call and returns any other report type from
 * PssReportsCache. When that report is not cached, it asks the background builder to produce it
 * and throws a not-ready COM error. ResetReportCache revokes the cached report of a type, and
 * CreatePipelinedObject supplies the pipelined wrapper.
 */
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.PasswordSelfService
{
    [XmlSchemaProvider("GetSchema")]
    [DirectoryObjectType("adm-PasswordSelfServiceStatistics")]
    public class AdmPasswordSelfServiceStatistics : AdmContainer,
        IAdmPasswordSelfServiceStatistics
    {
        public AdmPasswordSelfServiceStatistics()
            : base()
        {
        }

        public AdmPasswordSelfServiceStatistics(AdmObjectInfo objectInfo, AdmSearchResult entry)
                : base(objectInfo, entry)
        {
        }

        #region IAdmPasswordSelfServiceStatistics Members

        public IAdmPasswordSelfServiceReport GetReport(ADM_PSSREPORTTYPE_ENUM reportTypeArg)
        {
            // The admins report never touches the cache: it is built fresh on each call, with null
            // as the builder's second argument.
            if (reportTypeArg == ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_ADMINS)
            {
                var reportBuilder =
                    PssReportBuilder.CreateReportBuilder(reportTypeArg, null);

                return reportBuilder.BuildReport();
            }

            // A new cache object is made per call, and Load yields null when nothing is stored for
            // this report type.
            var cache = new PssReportsCache();
            AdmPasswordSelfServiceReport adsiReport = cache.Load(reportTypeArg);
            if (adsiReport != null)
            {
                return adsiReport;
            }

            // When nothing is cached, a build is requested and the method throws instead of
            // waiting. A later call returns the report once Load finds it.
            BuildPssReportTaskManagerClient.Instance.EnsureReportIsBeingBuilt(reportTypeArg);

            // The error carries the Win32 code 21 converted to an HRESULT, together with the
            // not-ready message.
            throw new DirectoryComException(
                PasswordSelfServiceStrings.ReportNotReady, ComHresult.FromWin32(21));
        }

        public void ResetReportCache(ADM_PSSREPORTTYPE_ENUM reportTypeArg)
        {
            var cache = new PssReportsCache();
            cache.Revoke(reportTypeArg);
        }

        #endregion

        #region AdmObject Members

        /// <summary>
        /// Static and shared by all instances: it links this type to its pipelined wrapper type and
        /// COM interface.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof(AdmPasswordSelfServiceStatisticsPipelined),
            typeof(IAdmPasswordSelfServiceStatistics));
        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get
            {
                return objectTypeInfo;
            }
        }

        #endregion

        /// <summary>
        /// Supplies the wrapper that routes calls through the command pipeline.
        /// </summary>
        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmPasswordSelfServiceStatisticsPipelined(this);
        }
    }
}
