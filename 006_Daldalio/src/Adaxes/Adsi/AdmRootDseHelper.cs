/*
 * Loads the password spell-out map by deserializing a schema-validated XML file.
 */
using System.IO;
using System.Xml;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    internal static class AdmRootDseHelper
    {
        /// <summary>
        /// Looks for SpellOutDictionary.xml through FileFinder and falls back to the bare name when
        /// that returns null, which XmlReader then resolves as a relative path. Comments,
        /// processing instructions and whitespace are skipped, and validation uses the schemas
        /// named by the document's own schema-location attributes.
        /// </summary>
        public static SpellOutMap CreatePasswordSpellOutMapInstance()
        {
            var spellOutMap = FileFinder.FindFile(passwordSpellOutMapFileName) ?? passwordSpellOutMapFileName;
            var settings = new XmlReaderSettings
            {
                IgnoreComments = true,
                IgnoreProcessingInstructions = true,
                IgnoreWhitespace = true,
                ValidationType = ValidationType.Schema,
                ValidationFlags =
                    System.Xml.Schema.XmlSchemaValidationFlags.ProcessSchemaLocation |
                    System.Xml.Schema.XmlSchemaValidationFlags.ReportValidationWarnings,
            };
            using (var xmlReader = XmlReader.Create(spellOutMap, settings))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(SpellOutMap));
                return (SpellOutMap)serializer.Deserialize(xmlReader);
            }
        }

        private const string passwordSpellOutMapFileName = "SpellOutDictionary.xml";
    }
}
