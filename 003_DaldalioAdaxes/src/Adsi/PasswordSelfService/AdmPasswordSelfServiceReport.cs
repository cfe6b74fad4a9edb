/*
 * Holds one generated password self-service report. The report type is fixed at construction, and
 * the generation time can only be set from inside the assembly. The record collection starts empty
 * and is filled through its Add method. The explicit interface members forward to the public
 * properties, so interface and COM callers see read-only views of the same state.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    [Serializable]
    public class AdmPasswordSelfServiceReport : IAdmPasswordSelfServiceReport
    {
        /// <summary>
        /// Keeps the DateTime default, MinValue, until the internal GenerateDate setter is called.
        /// </summary>
        DateTime generateDate;
        ADM_PSSREPORTTYPE_ENUM reportType;
        AdmPasswordSelfServiceReportRecordCollection records =
            new AdmPasswordSelfServiceReportRecordCollection();

        public AdmPasswordSelfServiceReport(ADM_PSSREPORTTYPE_ENUM reportType)
        {
            this.reportType = reportType;
        }

        #region IAdmPasswordSelfServiceReport Members

        DateTime IAdmPasswordSelfServiceReport.GenerateDate
        {
            get { return GenerateDate; }
        }

        ADM_PSSREPORTTYPE_ENUM IAdmPasswordSelfServiceReport.ReportType
        {
            get { return ReportType; }
        }

    IAdmPasswordSelfServiceReportRecordCollection IAdmPasswordSelfServiceReport.Records
        {
            get { return Records; }
        }

        #endregion

        public DateTime GenerateDate
        {
            get { return generateDate; }
            internal set { generateDate = value; }
        }

        public ADM_PSSREPORTTYPE_ENUM ReportType
        {
            get { return reportType; }
        }

        public AdmPasswordSelfServiceReportRecordCollection Records
        {
            get { return records; }
        }
    }
}
