/*
 * Converts translation resource items to and from XLIFF 2.0 documents. Export maps each item to a
 * unit and serializes the nested XML classes into UTF-8 bytes. Import first checks the root
 * element's version, rewinds the stream, deserializes into the same classes and maps each unit
 * back to an item. The nested classes mirror only the part of the XLIFF layout this code reads and
 * writes: one file holding units, each with an optional single note and one segment.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Configurator.Resources;

namespace Daldalio.Adaxes.Web.Configurator.Configuration;

public class XliffDocument
{
    #region XML Serialization Classes

    /// <summary>
    /// The root must carry this namespace, because documents with another root namespace fail
    /// deserialization.
    /// </summary>
    [XmlRoot("xliff", Namespace = "urn:oasis:names:tc:xliff:document:2.0")]
    public class Xliff
    {
        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlAttribute("srcLang")]
        public string SrcLang { get; set; }

        [XmlAttribute("trgLang")]
        public string TrgLang { get; set; }

        [XmlElement("file")]
        public XliffFile File { get; set; }
    }

    public class XliffFile
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("original")]
        public string Original { get; set; }

        [XmlElement("unit")]
        public List<XliffUnit> Units { get; set; }
    }

    public class XliffUnit
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("notes")]
        public XliffNotes Notes { get; set; }

        [XmlElement("segment")]
        public XliffSegment Segment { get; set; }
    }

    public class XliffNotes
    {
        [XmlElement("note")]
        public XliffNote Note { get; set; }
    }

    public class XliffNote
    {
        [XmlAttribute("category")]
        public string Category { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    public class XliffSegment
    {
        [XmlElement("source")]
        public string Source { get; set; }

        [XmlElement("target")]
        public string Target { get; set; }
    }

    #endregion // XML Serialization Classes

    /// <summary>
    /// Keys become unit ids, so the output has one unit per item, in input order; srcLang and
    /// dstLang go to the root's srcLang and trgLang attributes.
    /// </summary>
    public static byte[] Export(ResourceItemDto[] translationsDto, string srcLang, string dstLang)
    {
        var units = new List<XliffUnit>(translationsDto.Length);
        foreach (var translation in translationsDto)
        {
            units.Add(CreateXliffUnit(translation));
        }

        var serializer = new XmlSerializer(typeof(Xliff));

        using var memoryStream = new MemoryStream();
        // With CheckCharacters off, text containing characters that are invalid in XML is written
        // instead of making the writer throw.
        var xmlSettings = new XmlWriterSettings
        {
            Encoding = new UTF8Encoding(false), // saving UTF-8 without BOM
            OmitXmlDeclaration = false,
            CheckCharacters = false
        };

        using (var writer = XmlWriter.Create(memoryStream, xmlSettings))
        {
            // Passing a single empty namespace suppresses the xsi and xsd declarations that the
            // serializer adds by default.
            var namespaces = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
            serializer.Serialize(writer, CreateXliff(units, srcLang, dstLang), namespaces);
        }

        // This is read after the writer is disposed, so all buffered output has already been
        // flushed into the stream.
        return memoryStream.ToArray();
    }

    public static List<ResourceItemDto> Import(byte[] xmlBytes)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(xmlBytes, nameof(xmlBytes));

        var translationsDto = new List<ResourceItemDto>();

        using (var memoryStream = new MemoryStream(xmlBytes))
        {
            // The version check runs on the raw bytes before deserialization, so a 1.x file gets a
            // specific error instead of a serializer failure.
            CheckVersion(memoryStream);
            // The version reader has advanced the stream, and without rewinding, deserialization
            // would start mid-document. The stream is still open because XmlReader.Create does not
            // close its input by default.
            memoryStream.Position = 0;
            using (StreamReader streamReader = new StreamReader(memoryStream))
            {
                var serializer = new XmlSerializer(typeof(Xliff));

                var xliff = (Xliff)serializer.Deserialize(streamReader);

                foreach (var unit in xliff.File.Units)
                {
                    translationsDto.Add(CreateDto(unit));
                }
            }
        }

        return translationsDto;
    }

    private static XliffUnit CreateXliffUnit(ResourceItemDto translation)
    {
        // Notes stay null when there is no comment, so no empty notes element is written.
        XliffNotes notes = null;
        if (!string.IsNullOrEmpty(translation.Comment))
        {
            notes = new XliffNotes
            {
                Note = new XliffNote { Category = "description", Value = translation.Comment }
            };
        }

        return new XliffUnit
        {
            Id = translation.Key,
            Name = translation.Key,
            Notes = notes,
            Segment = new XliffSegment
            {
                Source = translation.DefaultValue,
                Target = translation.Value
            }
        };
    }

    private static Xliff CreateXliff(List<XliffUnit> units, string srcLang, string dstLang)
    {
        // Each export gets a fresh random file id, so two exports of the same items differ in that
        // attribute.
        return new Xliff
        {
            Version = "2.0",
            SrcLang = srcLang,
            TrgLang = dstLang,
            File = new XliffFile
            {
                Id = System.Guid.NewGuid().ToString(),
                Original = "",
                Units = units
            }
        };
    }

    private static ResourceItemDto CreateDto(XliffUnit unit)
    {
        // The unit id becomes the key and the name attribute is not read; a unit without notes, or
        // without a note, yields a null comment.
        return new ResourceItemDto(unit.Id, unit.Segment.Target, unit.Notes?.Note?.Value, unit.Segment.Source);
    }


    private static void CheckVersion(MemoryStream stream)
    {
        var settings = new XmlReaderSettings
        {
            IgnoreComments = true,
            IgnoreProcessingInstructions = true,
            IgnoreWhitespace = true,
            DtdProcessing = DtdProcessing.Ignore
        };

        // This stays null when the first element is not xliff or has no version attribute, which
        // leads to the invalid-version error below.
        string version = null;
        try
        {
            using (var reader = XmlReader.Create(stream, settings))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.LocalName != "xliff")
                        {
                            break;
                        }

                        version = reader.GetAttribute("version");
                        break;
                    }
                }
            }
        }
        catch (System.Exception)
        {
            // Any read failure, such as malformed XML, becomes a request error about an invalid
            // file.
            throw new InvalidRequestException(Strings.ErrorInvalidXliffFile);
        }

        if (version == null)
        {
            throw new InvalidRequestException(Strings.ErrorInvalidXliffVersion);
        }

        // Only the first character is checked: "2.0" and "2.1" pass, while "1.2" or anything else
        // raises the template error with the version that was found.
        switch (version[0])
        {
            case '1':
                throw new InvalidRequestException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorInvalidXliffTemplate, version));

            case '2':
                break;
            default:
                throw new InvalidRequestException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorInvalidXliffTemplate, version));
        }
    }
}
