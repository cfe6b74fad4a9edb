/*
 * Holds the web UI settings for an update schedule field: visibility, read-only state and a
 * default recurrence pattern. The flags are plain XML attributes. The pattern is written as an
 * XElement container: the getter serializes it into a memory stream inside a wrapper element and
 * loads that back as an XElement. The setter saves the given element to a stream and deserializes
 * the pattern from it. DefaultValue and DefaultValueElement share one field.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
    [System.Serializable]
    public class AdmWebUIUpdateScheduleSettings : IAdmWebUIUpdateScheduleSettings
    {
        private bool isVisible;
        private bool isReadOnly;
        private AdmRecurrencePattern defaultValue;

        public AdmWebUIUpdateScheduleSettings()
        {
        }

        public AdmWebUIUpdateScheduleSettings(bool isVisible, bool isReadOnly, AdmRecurrencePattern defaultValue)
        {
            this.isVisible = isVisible;
            this.isReadOnly = isReadOnly;
            this.defaultValue = defaultValue;
        }

        [XmlAttribute("isVisible")]
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        [XmlAttribute("isReadOnly")]
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; }
        }

        [XmlIgnore]
        public IAdmRecurrencePattern DefaultValue
        {
            // A null field yields a new, unstored pattern each call, so changes to it are lost
            // unless it is assigned back.
            get { return defaultValue ?? new AdmRecurrencePattern(); }
            // The cast throws InvalidCastException for any other implementation of the interface.
            set { defaultValue = (AdmRecurrencePattern)value; }
        }

        /// <summary>
        /// Returning null when there is no pattern makes XmlSerializer leave the container element
        /// out.
        /// </summary>
        [XmlElement("defaultValueContainer",
            Namespace = "http://vendor.example/adaxes")]
        public XElement DefaultValueElement
        {
            get
            {
                XElement result;

                if (defaultValue != null)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        // CloseOutput false keeps the stream open after the writer is disposed, so
                        // it can be rewound and read. Omitting the declaration lets the output
                        // load as a plain element.
                        XmlWriterSettings settings = new XmlWriterSettings
                        {
                            CloseOutput = false,
                            OmitXmlDeclaration = true
                        };
                        using (XmlWriter writer = XmlWriter.Create(stream, settings))
                        {
                            // Wraps the serialized pattern in a named element so XElement.Load
                            // receives a single root.
                            writer.WriteStartElement("defaultValue", "http://vendor.example/adaxes");
                            XmlSerializationHelper.SerializeObject(this.defaultValue, writer, false);
                            writer.WriteEndElement();
                        }
                        // The writer is already disposed here, so all its output is in the stream
                        // before rewinding to read it.
                        stream.Flush();
                        stream.Seek(0, SeekOrigin.Begin);
                        result = XElement.Load(stream);
                    }
                }
                else
                {
                    return null;
                }

                return result;
            }
            set
            {
                // A null element leaves the current pattern as it is rather than clearing it.
                if (value != null)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        value.Save(stream);
                        stream.Seek(0, SeekOrigin.Begin);

                        XmlReaderSettings settings = new XmlReaderSettings
                        {
                            IgnoreComments = true,
                            IgnoreProcessingInstructions = true
                        };
                        using (XmlReader reader = XmlReader.Create(stream, settings))
                        {
                            // Skips anything before the first element so deserialization starts on
                            // content.
                            reader.MoveToContent();
                            // The result must be an AdmRecurrencePattern; any other type makes the
                            // cast throw InvalidCastException.
                            defaultValue = (AdmRecurrencePattern)XmlSerializationHelper.DeserializeObject(reader, false);
                            reader.Read();
                        }
                    }
                }
            }
        }
    }
}
