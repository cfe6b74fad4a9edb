/*
 * Keeps the list of related reports for a report configuration object and converts it to and from
 * the "adm-ReportRelatedReports" attribute as a small XML document. The list is held in one of two
 * forms, bound report objects or report ID strings. Each setter clears the other form, and each
 * getter rebuilds its form from the other the first time it is read. Serialize writes the IDs as
 * report elements under a reports root, or clears the attribute when there are none. Deserialize
 * binds each stored ID and skips any ID whose lookup fails with a directory object-not-found
 * error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports {

  internal class RelatedReports : ISerializableReportConfigSection {
    #region Xml-element and attribute names

    private const string XmlElementReports = "reports";
    private const string XmlElementReport = "report";

    private const string XmlAttributeReportID = "reportID";

    #endregion

    /// <summary>
    /// Two caches of the same list: the setters leave only one of them filled, and the getters fill
    /// the missing one from the other and keep it.
    /// </summary>
    IAdmReport[] reports;
    string[] reportIDs;

    private readonly ClientContext clientContext;
    private readonly bool pipelined;

    public RelatedReports(ClientContext clientContext, bool pipelined) {
      this.clientContext = clientContext;
      this.pipelined = pipelined;
    }

    #region ISerializableReportConfigSection Members

    public AdditionalSerializationModifications Serialize(IAdmObject reportArg) {
      if (reportArg == null) {
        throw new ArgumentNullException("reportArg");
      }

      // Reading ReportIDs can build the IDs from bound reports, so serialization works whichever
      // form was set last.
      string[] reportIDs = this.ReportIDs;
      if ((reportIDs != null) && (reportIDs.Length > 0)) {
        using (MemoryStream stream = new MemoryStream()) {
          XmlWriterSettings settings = new XmlWriterSettings();
          settings.Encoding = Encoding.UTF8;
          settings.Indent = false;
          settings.CheckCharacters = false;
          using (XmlWriter xmlWriter = XmlWriter.Create(stream, settings)) {
            xmlWriter.WriteStartElement(XmlElementReports);
            foreach (string reportId in reportIDs) {
              // Null or empty IDs are dropped, so an array holding only empty strings writes an
              // empty reports element instead of clearing the attribute.
              if (!String.IsNullOrEmpty(reportId)) {
                xmlWriter.WriteStartElement(XmlElementReport);
                xmlWriter.WriteAttributeString(XmlAttributeReportID, reportId);
                xmlWriter.WriteEndElement();
              }
            }
            xmlWriter.WriteEndElement();
          }
          // The writer has been disposed by this point, so all of its buffered output is already
          // in the stream.
          byte[] byteArray = stream.ToArray();
          reportArg.Put("adm-ReportRelatedReports", Encoding.UTF8.GetString(byteArray));
        }
      } else {
        // With no IDs the attribute is cleared, so a later Deserialize finds no value and sets
        // Reports to null.
        reportArg.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "adm-ReportRelatedReports", null);
      }

      return null;
    }

    public void Deserialize(IAdmObject reportArg) {
      if (reportArg == null) {
        throw new ArgumentNullException("reportArg");
      }

      Collection<IAdmReport> relatedReports = new Collection<IAdmReport>();

      string seriliazedRelatedReports = AdsiHelper.GetAttributeValue<string>(reportArg, "adm-ReportRelatedReports", null, false);
      if (!String.IsNullOrEmpty(seriliazedRelatedReports)) {
        using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(seriliazedRelatedReports))) {
          XmlReaderSettings settings = new XmlReaderSettings();
          settings.ValidationType = ValidationType.None;
          settings.IgnoreComments = true;
          settings.CheckCharacters = false;
          using (XmlReader xmlReader = XmlReader.Create(stream, settings)) {
            // Nothing is loaded unless there is a reports element with at least one report element
            // below it; after the first report, only its siblings are read.
            if (xmlReader.ReadToDescendant(XmlElementReports) && xmlReader.ReadToDescendant(XmlElementReport)) {
              do {
                string reportId = XmlSerializationHelper.ReadStringAttribute(xmlReader, XmlAttributeReportID, null, true);
                IAdmReport report = null;
                try {
                  // Reports are bound with this section's client context and pipelined flag, so
                  // loaded reports match how the section was created.
                  report = (IAdmReport)(AdmObjectBinder.BindToObject(ReportQueries.FindReportById(reportId, true), this.clientContext, this.pipelined));
                } catch (COMException e) {
                  // Only the not-found error is ignored. Inside a do-while, continue jumps to the
                  // loop condition, so the reader still moves on to the next report sibling. Any
                  // other COM error stops deserialization.
                  if (e.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_OBJ_NOT_FOUND)) {
                    // ignore if doesn't exist
                    continue;
                  } else {
                    throw;
                  }
                }

                if (report != null) {
                  relatedReports.Add(report);
                }
              } while (xmlReader.ReadToNextSibling(XmlElementReport));
            }
          }
        }
      }

      // An empty result is stored as null rather than an empty array, and going through the setter
      // also clears any cached IDs.
      if (relatedReports.Count > 0) {
        this.Reports = relatedReports.ToArray();
      } else {
        this.Reports = null;
      }
    }

    public IAdmReport[] Reports {
      get {
        // When only IDs are set, each ID is bound as in Deserialize and missing reports are
        // skipped. The array is cached, so later reads do no lookups. If every report is missing,
        // an empty array is cached rather than null.
        if (reports == null && reportIDs != null) {
          var tempReports = new List<IAdmReport>(reportIDs.Length);
          foreach (string reportId in reportIDs) {
            if (String.IsNullOrEmpty(reportId)) { continue; }
            IAdmReport report;
            try {
              report = (IAdmReport)(AdmObjectBinder.BindToObject(ReportQueries.FindReportById(reportId, true), this.clientContext, this.pipelined));
            } catch (COMException e) {
              if (e.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_OBJ_NOT_FOUND)) {
                continue; // ignore if doesn't exist
              } else {
                throw;
              }
            }

            if (report != null) {
              tempReports.Add(report);
            }
          }
          reports = tempReports.ToArray();
        }
        return reports;
      }
      set {
        // Setting bound reports drops the cached IDs, so ReportIDs rebuilds them from the new
        // reports.
        reports = value;
        reportIDs = null;
      }
    }

    public string[] ReportIDs {
      get {
        if (reportIDs == null && reports != null) {
          var tempReportIds = new List<string>(reports.Length);
          foreach (IAdmReport report in reports) {
            if (report == null) {
              continue;
            }
            // The ID is read from the report's non-pipelined form, which GetPipelined(false)
            // returns.
            IAdmReport adsiReport = report.GetPipelined<IAdmReport>(false);
            tempReportIds.Add(adsiReport.ReportId);
          }
          reportIDs = tempReportIds.ToArray();
        }
        return reportIDs;
      }
      set {
        // Setting IDs drops the bound reports, so they are bound again the next time Reports is
        // read.
        reportIDs = value;
        reports = null;
      }
    }

    #endregion
  }
}
