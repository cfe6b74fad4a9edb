/*
 * Holds the file-share delivery settings of a scheduled report: an enabled flag, a folder path, a
 * file name and an overwrite option. The settings round-trip as attributes of one XML element
 * through ReadXml and WriteXml, with the overwrite option stored as its integer value and checked
 * against the enum when read back. BuildFullFileName joins path and name into one string for any
 * IAdmReportDeliveryFile, and Clone returns a shallow copy.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports.Schedule;
////////////////////////////////////////////////////////////////////////////////

[ComVisible(true)]
public class AdmReportDeliveryFile : AdmMarshalByRefObject, IAdmReportDeliveryFile, IXmlSerializable
{
    private bool enabled;
    private string networkPath;
    private string fileName;
    /// <summary>
    /// Holds the enum's zero value until it is set or read from XML.
    /// </summary>
    private ADM_FILEOVERWRITEOPTIONS_ENUM overwriteOptions;

    //------------------------------------------------------------------------
    // IAdmReportDeliveryFile members

    public bool Enabled
    {
        get
        {
            return enabled;
        }
        set
        {
            enabled = value;
        }
    }

    public string NetworkPath
    {
        get
        {
            return networkPath;
        }
        set
        {
            networkPath = value;
        }
    }

    public string FileName
    {
        get
        {
            return fileName;
        }
        set
        {
            fileName = value;
        }
    }

    public ADM_FILEOVERWRITEOPTIONS_ENUM OverwriteOptions
    {
        get
        {
            return overwriteOptions;
        }
        set
        {
            overwriteOptions = value;
        }
    }

    //------------------------------------------------------------------------
    // IXmlSerializable members

    public System.Xml.Schema.XmlSchema GetSchema()
    {
        return null;
    }

    private const string CurrentXmlVersion = "1.0";

    private const string XmlAttributeEnabled            = "enabled";
    private const string XmlAttributeNetworkPath        = "networkPath";
    private const string XmlAttributeFileName           = "fileName";
    private const string XmlAttributeOverwriteOptions   = "overwriteOptions";

    /// <summary>
    /// The reader must sit on an element, and only that element's attributes supply the values; the
    /// reader is then moved one node on.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        if (reader == null)
        {
            throw new ArgumentNullException("reader");
        }

        if (reader.NodeType != XmlNodeType.Element)
        {
            throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
        }

        enabled          = XmlSerializationHelper.ReadBoolAttribute (reader, XmlAttributeEnabled,           null, true);
        networkPath      = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributeNetworkPath,     null, true);
        fileName         = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributeFileName,        null, true);

        // A plain cast accepts any int, so the raw value is first passed to
        // ExceptionHelper.ThrowIfValueNotInEnum. By the time that check can throw, enabled,
        // networkPath and fileName have already been overwritten.
        int rawOverwriteOptions = XmlSerializationHelper.ReadIntAttribute (reader, XmlAttributeOverwriteOptions, null, true);
        ExceptionHelper.ThrowIfValueNotInEnum (typeof(ADM_FILEOVERWRITEOPTIONS_ENUM), rawOverwriteOptions);
        overwriteOptions = (ADM_FILEOVERWRITEOPTIONS_ENUM) rawOverwriteOptions;

        reader.Read();
    }

    public void WriteXml(XmlWriter writer)
    {
        if (writer == null)
        {
            throw new ArgumentNullException("writer");
        }

        XmlSerializationHelper.WriteVersionAttribute (writer, CurrentXmlVersion);
        XmlSerializationHelper.WriteBoolAttribute (writer, XmlAttributeEnabled,          null, enabled);
        writer.WriteAttributeString(XmlAttributeNetworkPath,    networkPath);
        writer.WriteAttributeString(XmlAttributeFileName,       fileName);
        // The enum is written as its underlying int, matching how ReadXml reads it back, so
        // renumbering ADM_FILEOVERWRITEOPTIONS_ENUM members would change the meaning of XML
        // written earlier.
        XmlSerializationHelper.WriteIntAttribute (writer, XmlAttributeOverwriteOptions,  null, (int)overwriteOptions);
    }

    //------------------------------------------------------------------------

    public static string BuildFullFileName (IAdmReportDeliveryFile delivery)
    {
        // Takes the interface, so it works for any IAdmReportDeliveryFile. A null delivery, or one
        // whose path and name are both null or empty, gives an empty string rather than an
        // exception.
        if (delivery == null)
        {
            return String.Empty;
        }

        if (String.IsNullOrEmpty(delivery.NetworkPath) && String.IsNullOrEmpty(delivery.FileName))
        {
            return String.Empty;
        }

        // Path.Combine joins the parts with the directory separator, and a null part counts as
        // empty. Path Reports and name a.pdf give Reports\a.pdf on Windows, a missing path gives
        // just a.pdf, and a rooted file name replaces the path entirely.
        return Path.Combine (delivery.NetworkPath ?? String.Empty, delivery.FileName ?? String.Empty);
    }


    //------------------------------------------------------------------------

    internal AdmReportDeliveryFile Clone()
    {
        // Shallow copy; the fields are a bool, two immutable strings and an enum, so the copy
        // shares no mutable state declared here.
        return (AdmReportDeliveryFile) this.MemberwiseClone();
    }
}

////////////////////////////////////////////////////////////////////////////////
