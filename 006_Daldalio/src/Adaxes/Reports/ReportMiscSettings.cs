/*
 * Holds the report's generate-on-open flag and stores it as a one-element XML document in the
 * AdmSerializedXmlData attribute. Serialize always writes the misc element with the current flag.
 * Deserialize first resets the flag to false and then reads it back from that element when the
 * attribute holds XML.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports {
  internal class ReportMiscSettings : ISerializableReportConfigSection {

    /// <summary>
    /// False by default. It is also false after Deserialize when the attribute is empty or has no
    /// misc element.
    /// </summary>
    private bool generateOnOpen;

    #region Xml-element and attribute names
    
    private const string XmlElementMisc = "misc";

    private const string XmlAttributeGenerateOnOpen = "generateOnOpen";

    #endregion
 
    public AdditionalSerializationModifications Serialize(IAdmObject reportArg) {
      if (reportArg == null) {
        throw new ArgumentNullException("reportArg");
      }

      using (MemoryStream stream = new MemoryStream()) {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Encoding = Encoding.UTF8;
        settings.Indent = false;
        settings.CheckCharacters = false;
        using (XmlWriter xmlWriter = XmlWriter.Create(stream, settings)) {
          xmlWriter.WriteStartElement(XmlElementMisc);
          XmlSerializationHelper.WriteBoolAttribute(xmlWriter, XmlAttributeGenerateOnOpen, null, this.generateOnOpen);
          xmlWriter.WriteEndElement();
        }
        byte[] byteArray = stream.ToArray();
        // Put replaces the whole attribute value with this XML.
        reportArg.Put(Ldap.AttributeNames.AdmSerializedXmlData, Encoding.UTF8.GetString(byteArray));
      }

      // No extra serialization changes are needed, so null is returned.
      return null;
    }
    
    public void Deserialize(IAdmObject reportArg) {
      if (reportArg == null) {
        throw new ArgumentNullException("reportArg");
      }

      // Resetting first means a missing attribute or element gives false, not a value left over
      // from an earlier read.
      this.generateOnOpen = false;

      string seriliazedMisc = AdsiHelper.GetAttributeValue<string>(reportArg, Ldap.AttributeNames.AdmSerializedXmlData, null, false);
      if (!String.IsNullOrEmpty(seriliazedMisc)) {
        using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(seriliazedMisc))) {
          XmlReaderSettings settings = new XmlReaderSettings();
          settings.ValidationType = ValidationType.None;
          settings.IgnoreComments = true;
          settings.CheckCharacters = false;
          using (XmlReader xmlReader = XmlReader.Create(stream, settings)) {
            // ReadToDescendant from the start of the document finds the first misc element at any
            // depth.
            if (xmlReader.ReadToDescendant(XmlElementMisc)) {
              this.generateOnOpen = XmlSerializationHelper.ReadBoolAttribute(xmlReader, XmlAttributeGenerateOnOpen, null, true);
            }
          }
        }
      } 
    }
 
    public bool GenerateOnOpen {
      get {
        return generateOnOpen;
      }
      set {
        generateOnOpen = value;
      }
    }
  }
}
