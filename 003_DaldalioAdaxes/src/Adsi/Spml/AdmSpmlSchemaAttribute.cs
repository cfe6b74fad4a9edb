/*
 * Holds the metadata of one SPML schema attribute as values fixed at construction: every property
 * is read-only and no member changes a field afterwards. The constructor keeps the caller's type
 * string as given. It derives a separate normalized type from an XmlTypeCode through
 * ConvertTypeCode, so callers can compare types by enum while the original text stays available.
 * Many XSD codes collapse into one normalized value, and any code not listed becomes unknown. The
 * class is marked Serializable, so these fields form its serialized state.
 */
using System;
using System.Xml.Schema;
using Daldalio.Adaxes.Interop.Adsi.Spml;

namespace Daldalio.Adaxes.Adsi.Spml
{
    /// <summary>
    /// Represents an attribute of a SPML schema object class.
    /// </summary>
    [Serializable]
    internal class AdmSpmlSchemaAttribute : IAdmSpmlSchemaAttribute
    {
        private string name;
        private string description;
        private bool multiValued;
        /// <summary>
        /// Derived only from the XmlTypeCode argument, never from attributeRawType.
        /// </summary>
        private ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM attributeType;
        /// <summary>
        /// Kept exactly as passed, including null; nothing here parses it.
        /// </summary>
        private string attributeRawType;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AdmSpmlSchemaAttribute"/> class.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <param name="description">The attribute description.</param>
        /// <param name="multiValued">
        /// Indicates whether the attribute can have multiple values.
        /// </param>
        /// <param name="type">The original attribute type.</param>
        /// <param name="typeCode">The attribute type converted to XML type code.</param>
        public AdmSpmlSchemaAttribute(
            string name, 
            string description, 
            bool multiValued, 
            string type,
            XmlTypeCode typeCode)
        {
            this.name = name;
            this.description = description;
            this.multiValued = multiValued;
            // The two type values come from separate arguments and are not checked against each
            // other, so a caller can pass a raw string that disagrees with typeCode.
            this.attributeRawType = type;
            this.attributeType = ConvertTypeCode(typeCode);
        }

        /// <summary>
        /// Gets the attribute name.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Gets the attribute description.
        /// </summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// Gets a value that indicates whether the attribute is multi-valued.
        /// </summary>
        public bool MultiValued
        {
            get { return multiValued; }
        }

        /// <summary>
        ///     Gets the normalized attribute type.
        /// </summary>
        public ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM Type
        {
            get { return attributeType; }
        }

        /// <summary>
        /// Gets the attribute type.
        /// </summary>
        public string RawType
        {
            get { return attributeRawType; }
        }

        /// <summary>
        /// Maps an XmlTypeCode to the normalized enum by a plain switch with no side effects, so
        /// the same input always yields the same result.
        /// </summary>
        private static ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM ConvertTypeCode(XmlTypeCode typeCode)
        {
            switch (typeCode)
            {
                case XmlTypeCode.Boolean:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_BOOLEAN;
                
                // Signed and unsigned variants share one result, so signedness is lost: both Byte
                // and UnsignedByte give BYTE.
                case XmlTypeCode.Byte:
                case XmlTypeCode.UnsignedByte:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_BYTE;
                
                // Comment and Text node kinds are treated as string data, alongside the
                // string-derived XSD types.
                case XmlTypeCode.Comment:
                case XmlTypeCode.Text:
                case XmlTypeCode.String:
                case XmlTypeCode.NormalizedString:
                case XmlTypeCode.Name:
                case XmlTypeCode.Id:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_STRING;
                
                case XmlTypeCode.HexBinary:
                case XmlTypeCode.Base64Binary:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_BINARY;
                
                case XmlTypeCode.Date:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_DATE;

                case XmlTypeCode.Time:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_TIME;

                case XmlTypeCode.DateTime:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_DATETIME;

                // DayTimeDuration joins Duration here, while YearMonthDuration is not listed and
                // falls to UNKNOWN.
                case XmlTypeCode.Duration:
                case XmlTypeCode.DayTimeDuration:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_DURATION;

                case XmlTypeCode.Decimal:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_DECIMAL;
                
                case XmlTypeCode.Double:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_DOUBLE;

                case XmlTypeCode.Float:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_FLOAT;

                // For example, UnsignedInt and PositiveInteger both give INTEGER, whereas
                // NonNegativeInteger and NonPositiveInteger are not listed and give UNKNOWN.
                case XmlTypeCode.Integer:
                case XmlTypeCode.NegativeInteger:
                case XmlTypeCode.Int:
                case XmlTypeCode.UnsignedInt:
                case XmlTypeCode.PositiveInteger:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_INTEGER;
                
                case XmlTypeCode.Long:
                case XmlTypeCode.UnsignedLong:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_LONG;
                
                case XmlTypeCode.Short:
                case XmlTypeCode.UnsignedShort:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_SHORT;

                // Every code not named above, such as Token or AnyUri, yields UNKNOWN rather than
                // throwing, so construction succeeds for any schema type.
                default:
                    return ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM.ADM_SPMLSCHEMAATTRIBUTETYPE_UNKNOWN;
            }
        }
    }
}
