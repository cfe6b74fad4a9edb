using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Reports {
  /// <summary>
  /// The scopes of a report, stored as XML in the report's "adm-ReportScopeItems" property: a
  /// scopes element with one scope element per scope, each written by <see cref="AdmReportScope"/>.
  /// </summary>
  internal class ReportScopes : ISerializableReportConfigSection {

    private IAdmReportScope[] scopes;

    #region Xml-element names

    private const string XmlElementScopes = "scopes";

    private const string XmlElementScope = "scope";

    #endregion

    /// <summary>Gets or sets the scopes; null when the report has none.</summary>
    public IAdmReportScope[] Scopes {
      get {
        return scopes;
      }
      set {
        scopes = value;
      }
    }

    public AdditionalSerializationModifications Serialize(IAdmObject reportArg) {
      if (reportArg == null) {
        throw new ArgumentNullException("reportArg");
      }

      // With no scopes the property is cleared rather than set to an empty list.
      if (scopes == null || scopes.Length == 0) {
        reportArg.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, AttributeNames.AdmReportScopeItems, null);
        return null;
      }

      using (MemoryStream stream = new MemoryStream()) {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Encoding = Encoding.UTF8;
        settings.Indent = false;
        settings.CheckCharacters = false;
        using (XmlWriter xmlWriter = XmlWriter.Create(stream, settings)) {
          xmlWriter.WriteStartElement(XmlElementScopes);
          foreach (IAdmReportScope scope in scopes) {
            xmlWriter.WriteStartElement(XmlElementScope);
            ((AdmReportScope)scope).WriteXml(xmlWriter);
            xmlWriter.WriteEndElement();
          }
          xmlWriter.WriteEndElement();
        }
        reportArg.Put(AttributeNames.AdmReportScopeItems, Encoding.UTF8.GetString(stream.ToArray()));
      }

      return null;
    }

    public void Deserialize(IAdmObject reportArg) {
      if (reportArg == null) {
        throw new ArgumentNullException("reportArg");
      }

      // Reset first, so a report without stored scopes has none.
      scopes = null;

      string serializedScopes = AdsiHelper.GetAttributeValue<string>(reportArg, AttributeNames.AdmReportScopeItems, null, false);
      if (String.IsNullOrEmpty(serializedScopes)) {
        return;
      }

      List<IAdmReportScope> result = new List<IAdmReportScope>();
      using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(serializedScopes))) {
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.ValidationType = ValidationType.None;
        settings.IgnoreComments = true;
        settings.CheckCharacters = false;
        using (XmlReader xmlReader = XmlReader.Create(stream, settings)) {
          if (xmlReader.ReadToDescendant(XmlElementScopes) && xmlReader.ReadToDescendant(XmlElementScope)) {
            do {
              // Each scope reads from its own subtree, so the reader is on the scope's end tag
              // afterwards, wherever the scope's own reading stopped.
              AdmReportScope scope = new AdmReportScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION);
              using (XmlReader scopeReader = xmlReader.ReadSubtree()) {
                scopeReader.MoveToContent();
                scope.ReadXml(scopeReader);
              }
              result.Add(scope);
            }
            while (xmlReader.ReadToNextSibling(XmlElementScope));
          }
        }
      }

      if (result.Count > 0) {
        scopes = result.ToArray();
      }
    }
  }
}
