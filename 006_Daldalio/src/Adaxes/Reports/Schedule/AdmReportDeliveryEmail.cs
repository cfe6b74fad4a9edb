/*
 * Holds the e-mail delivery settings of a scheduled report: an enabled flag, an optional custom
 * subject and body, HTML formatting, and whether the report file is attached, zipped, linked or
 * embedded in the body. These are exposed to COM through plain get/set properties. The settings
 * round-trip as attributes of a single XML element: WriteXml emits a version attribute and then
 * one attribute per field, and ReadXml reads the same names back from the element the reader is
 * positioned on. Clone returns a shallow copy.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports.Schedule;
////////////////////////////////////////////////////////////////////////////////

[ComVisible(true)]
public class AdmReportDeliveryEmail : AdmMarshalByRefObject, IAdmReportDeliveryEmail, IXmlSerializable
{
    /// <summary>
    /// Every field starts at its default (false or null) until a setter or ReadXml assigns it. No
    /// property validates or links one value to another, so, for example, ZipAttachedFile can be
    /// true while AttachFile is false.
    /// </summary>
    private bool enabled;
    private bool useCustomSubjectAndBody;
    private string customSubject;
    private string customBody;
    private bool formatAsHtml;
    private bool attachFile;
    private bool zipAttachedFile;
    private bool includeFileLink;
    private bool embedIntoEmailBody;

    //------------------------------------------------------------------------
    // IAdmReportDeliveryEmail members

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

    public bool UseCustomSubjectAndBody
    {
        get
        {
            return useCustomSubjectAndBody;
        }
        set
        {
            useCustomSubjectAndBody = value;
        }
    }

    public string CustomSubject
    {
        get
        {
            return customSubject;
        }
        set
        {
            customSubject = value;
        }
    }

    public string CustomBody
    {
        get
        {
            return customBody;
        }
        set
        {
            customBody = value;
        }
    }

    public bool FormatAsHtml
    {
        get
        {
            return formatAsHtml;
        }
        set
        {
            formatAsHtml = value;
        }
    }

    public bool AttachFile
    {
        get
        {
            return attachFile;
        }
        set
        {
            attachFile = value;
        }
    }

    public bool ZipAttachedFile
    {
        get
        {
            return zipAttachedFile;
        }
        set
        {
            zipAttachedFile = value;
        }
    }

    public bool IncludeFileLink
    {
        get
        {
            return includeFileLink;
        }
        set
        {
            includeFileLink = value;
        }
    }

    public bool EmbedIntoEmailBody
    {
        get
        {
            return embedIntoEmailBody;
        }
        set
        {
            embedIntoEmailBody = value;
        }
    }


    //------------------------------------------------------------------------
    // IXmlSerializable members

    public System.Xml.Schema.XmlSchema GetSchema()
    {
        // Returns null, as the IXmlSerializable pattern expects; the XML shape is defined only by
        // ReadXml and WriteXml.
        return null;
    }

    /// <summary>
    /// Version value that WriteXml stamps on the element ahead of the field attributes.
    /// </summary>
    private const string CurrentXmlVersion = "1.0";

    /// <summary>
    /// ReadXml and WriteXml share these names, so renaming one changes both sides at once, and XML
    /// produced under the old name no longer maps to its field.
    /// </summary>
    private const string XmlAttributeEnabled                 = "enabled";
    private const string XmlAttributeCustomSubjectAndBody    = "customSubjectAndBody";
    private const string XmlAttributeCustomSubject           = "customSubject";
    private const string XmlAttributeCustomBody              = "customBody";
    private const string XmlAttributeFormatAsHtml            = "formatAsHtml";
    private const string XmlAttributeAttachFile              = "attachFile";
    private const string XmlAttributeZipAttachedFile         = "zipAttachedFile";
    private const string XmlAttributeIncludeFileLink         = "includeFileLink";
    private const string XmlAttributeEmbedIntoEmailBody      = "embedIntoEmailBody";


    /// <summary>
    /// Expects the reader to sit on the start of the element that holds the attributes. A null
    /// reader or any other node type is rejected before any field is changed.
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

        // Fields are overwritten one by one, each from its own attribute via
        // XmlSerializationHelper; if one read throws, the fields assigned before it keep their new
        // values.
        enabled                  = XmlSerializationHelper.ReadBoolAttribute (reader, XmlAttributeEnabled,              null, true);
        useCustomSubjectAndBody  = XmlSerializationHelper.ReadBoolAttribute (reader, XmlAttributeCustomSubjectAndBody,  null, true);
        customSubject            = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributeCustomSubject,        null, true);
        customBody               = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributeCustomBody,           null, true);
        formatAsHtml             = XmlSerializationHelper.ReadBoolAttribute (reader, XmlAttributeFormatAsHtml,         null, true);
        attachFile               = XmlSerializationHelper.ReadBoolAttribute (reader, XmlAttributeAttachFile,           null, true);
        zipAttachedFile          = XmlSerializationHelper.ReadBoolAttribute (reader, XmlAttributeZipAttachedFile,      null, true);
        includeFileLink          = XmlSerializationHelper.ReadBoolAttribute (reader, XmlAttributeIncludeFileLink,      null, true);
        embedIntoEmailBody       = XmlSerializationHelper.ReadBoolAttribute (reader, XmlAttributeEmbedIntoEmailBody,   null, true);

        // Advances the reader one node past the element it was given, so the caller resumes after
        // it instead of meeting the same element again.
        reader.Read();
    }

    /// <summary>
    /// Writes attributes only, onto an element the caller has already opened; it neither starts nor
    /// ends an element. The version comes first, then the fields in the same order ReadXml reads
    /// them.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
        if (writer == null)
        {
            throw new ArgumentNullException("writer");
        }

        XmlSerializationHelper.WriteVersionAttribute (writer, CurrentXmlVersion);
        XmlSerializationHelper.WriteBoolAttribute (writer, XmlAttributeEnabled,              null, enabled);
        XmlSerializationHelper.WriteBoolAttribute (writer, XmlAttributeCustomSubjectAndBody, null, useCustomSubjectAndBody);
        writer.WriteAttributeString(XmlAttributeCustomSubject,    customSubject);
        writer.WriteAttributeString(XmlAttributeCustomBody,       customBody);
        XmlSerializationHelper.WriteBoolAttribute (writer, XmlAttributeFormatAsHtml,         null, formatAsHtml);
        XmlSerializationHelper.WriteBoolAttribute (writer, XmlAttributeAttachFile,           null, attachFile);
        XmlSerializationHelper.WriteBoolAttribute (writer, XmlAttributeZipAttachedFile,      null, zipAttachedFile);
        XmlSerializationHelper.WriteBoolAttribute (writer, XmlAttributeIncludeFileLink,      null, includeFileLink);
        XmlSerializationHelper.WriteBoolAttribute (writer, XmlAttributeEmbedIntoEmailBody,   null, embedIntoEmailBody);
    }


    //------------------------------------------------------------------------

    internal AdmReportDeliveryEmail Clone()
    {
        // MemberwiseClone makes a shallow copy; every field declared here is a bool or an
        // immutable string, so changing the copy's settings does not affect this instance.
        return (AdmReportDeliveryEmail) this.MemberwiseClone();
    }
}

////////////////////////////////////////////////////////////////////////////////
