/*
 * Holds a list of parameters and converts it to and from XML: a params element with one param
 * element per parameter, each tagged with its numeric type. Serialize writes every non-null
 * parameter through its IXmlSerializable implementation. Deserialize reads the type attribute,
 * asks the derived class's CreateParameter for an instance, and lets that instance read its own
 * content. The Parameters setter checks names, but Deserialize fills the field directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Utils;
using Strings = Daldalio.Adaxes.Adsi.Resources.ParameterStrings;

namespace Daldalio.Adaxes.Parameters
{
    internal abstract class AdmParameterList
    {
        private const string xmlElementParams = "params";
        private const string xmlElementParam = "param";
        private const string xmlAttributeType = "type";

        private IAdmParameter[] parameters;

        /// <summary>
        /// Deserialize calls this once per param element, with a type already checked against the
        /// enum.
        /// </summary>
        public abstract IAdmParameter CreateParameter(ADM_PARAMETERTYPE_ENUM type);

        public string Serialize()
        {
            // No parameters gives null, not an empty params element.
            if (parameters == null || parameters.Length == 0)
                return null;

            using (var stream = new MemoryStream())
            {
                // Character checking is off, so characters that XML does not allow are written
                // without an error; Deserialize turns off the same check so it can read them back.
                var settings = new XmlWriterSettings
                {
                    Encoding = System.Text.Encoding.UTF8,
                    Indent = false,
                    CheckCharacters = false
                };

                using (var writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartElement(xmlElementParams);

                    foreach (var param in parameters)
                    {
                        // Null entries are skipped rather than written.
                        if (param == null) continue;

                        writer.WriteStartElement(xmlElementParam);
                        // The type attribute is written before the parameter's own XML, so
                        // Deserialize can create the right class first.
                        XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeType, null, (int)param.Type);

                        var xmlSerializable = param as IXmlSerializable;
                        // A parameter that does not implement IXmlSerializable stops serialization
                        // with an InvalidCastException.
                        if (xmlSerializable == null)
                        {
                            throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture,
                                Strings.ErrorCantCastParamTemplate, typeof(IXmlSerializable)));
                        }
                        xmlSerializable.WriteXml(writer);

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                // The writer has been disposed by this point, so all content is flushed into the
                // stream.
                var data = stream.ToArray();
                return System.Text.Encoding.UTF8.GetString(data);
            }
        }

        public void Deserialize(string xml)
        {
            var @params = new Collection<IAdmParameter>();

            // Null or empty XML leaves the list null.
            if (!string.IsNullOrEmpty(xml))
            {
                using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
                {
                    var settings = new XmlReaderSettings
                    {
                        ValidationType = ValidationType.None,
                        IgnoreComments = true,
                        CheckCharacters = false
                    };

                    using (var reader = XmlReader.Create(stream, settings))
                    {
                        if (reader.ReadToDescendant(xmlElementParams) && reader.ReadToDescendant(xmlElementParam))
                        {
                            do
                            {
                                int iType = XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeType, null, true);
                                // An integer outside the enum throws before any parameter is
                                // created.
                                ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_PARAMETERTYPE_ENUM), iType);
                                var type = (ADM_PARAMETERTYPE_ENUM)iType;
                                var param = CreateParameter(type);

                                var xmlSerializable = param as IXmlSerializable;
                                if (xmlSerializable == null)
                                {
                                    throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture,
                                        Strings.ErrorCantCastParamTemplate, typeof(IXmlSerializable)));
                                }
                                // The next param sibling is searched for from wherever this
                                // ReadXml leaves the reader.
                                xmlSerializable.ReadXml(reader);

                                @params.Add(param);
                            }
                            while (reader.ReadToNextSibling(xmlElementParam));
                        }
                    }
                }
            }
            // An empty result is stored as null; names are not checked here the way the Parameters
            // setter checks them.
            this.parameters = @params.Count > 0 ? @params.ToArray() : null;
        }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public IAdmParameter[] Parameters
        {
            get { return parameters; }
            set
            {
                if (value == null)
                {
                    parameters = null;
                    return;
                }

                // Names are compared without regard to case, so 'Manager' and 'manager' at indexes
                // 0 and 1 fail at index 1.
                var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                for (var i = 0; i < value.Length; i++)
                {
                    var param = value[i];
                    if (param == null)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                            Strings.ErrorParamAtIndexIsNullTemplate, i));
                    }

                    if (string.IsNullOrEmpty(param.Name))
                    {
                        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                            Strings.ErrorParamNameAtIndexIsEmptyTemplate, i));
                    }

                    if (names.Contains(param.Name))
                    {
                        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                            Strings.ErrorParamAtIndexHasNotUniqueNameTemplate, i));
                    }
                    names.Add(param.Name);
                }

                // The array itself is kept, not copied.
                parameters = value;
            }
        }
    }
}
