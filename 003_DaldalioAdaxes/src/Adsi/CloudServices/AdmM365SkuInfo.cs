/*
 * Holds the details of one license SKU: its identifier, account SKU id, part number, total and
 * consumed unit counts, display name and an unavailable flag. Its fields change only in the
 * constructors and in ReadXml. It serializes itself to XML as attributes on a single element,
 * whose schema type the static GetSchema returns. Instances come from the full constructor, from a
 * copy of any IAdmM365SkuInfo, from XML deserialization through the parameterless constructor, or
 * from CreateUnavailableSkuInfo for a placeholder. Equality compares every field and compares
 * strings ordinally.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices
{
    [XmlSchemaProvider("GetSchema")]
    [Serializable]
    internal class AdmM365SkuInfo : IAdmM365SkuInfo, IXmlSerializable
    {
        #region Construction/destruction

        public AdmM365SkuInfo(Guid skuId, string accountSkuId, string skuPartNumber, int totalUnits, int consumedUnits,
            string displayName)
        {
            this.skuId = skuId;
            this.accountSkuId = accountSkuId;
            this.skuPartNumber = skuPartNumber;
            this.totalUnits = totalUnits;
            this.consumedUnits = consumedUnits;
            this.displayName = displayName;
        }

        public AdmM365SkuInfo(IAdmM365SkuInfo prototype)
        {
            // SkuId is exposed as a string, so it is parsed back into a Guid here; a null or
            // malformed string makes the Guid constructor throw.
            this.skuId = new Guid(prototype.SkuId);
            this.accountSkuId = prototype.AccountSkuId;
            this.skuPartNumber = prototype.SkuPartNumber;
            this.totalUnits = prototype.TotalUnits;
            this.consumedUnits = prototype.ConsumedUnits;
            this.displayName = prototype.DisplayName;
            this.isUnavailable = prototype.IsUnavailable;
        }

        /// <summary>
        /// XmlSerializer needs this constructor to create the instance before it calls ReadXml.
        /// </summary>
        public AdmM365SkuInfo()
        {
        }

        #endregion

        #region IAdmM365SkuInfo Members

        /// <summary>
        /// An empty format string gives the standard hyphenated 32-digit form, formatted with the
        /// invariant culture.
        /// </summary>
        public string SkuId => skuId.ToString(string.Empty, System.Globalization.CultureInfo.InvariantCulture);

        public string AccountSkuId => accountSkuId;

        public string SkuPartNumber => skuPartNumber;

        public int TotalUnits => totalUnits;

        public int ConsumedUnits => consumedUnits;

        public string DisplayName => displayName;

        public bool IsUnavailable => isUnavailable;

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// The XmlSchemaProvider attribute on the class names this method: it adds the core schema
        /// to the set and returns the qualified name of this type inside it, so serializers can
        /// describe the element.
        /// </summary>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException(nameof(schemas));
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return new XmlQualifiedName(xsdTypeName, "http://daldalio.com/adaxes");
        }

        public XmlSchema GetSchema()
        {
            // Because XmlSchemaProvider is present, the serializer uses the static method above
            // and does not rely on this one.
            throw new NotSupportedException();
        }

        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            // ReadXml must start on the element whose attributes hold the SKU fields.
            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
            }

            // Each field is read from its attribute through XmlSerializationHelper, using the same
            // attribute names that WriteXml emits.
            skuId = XmlSerializationHelper.ReadGuidAttribute(reader, skuIdAttr, null, false);
            accountSkuId = XmlSerializationHelper.ReadStringAttribute(reader, accountSkuIdAttr, null, false);
            skuPartNumber = XmlSerializationHelper.ReadStringAttribute(reader, skuPartNumberAttr, null, false);
            totalUnits = XmlSerializationHelper.ReadIntAttribute(reader, totalUnitsAttr, null, false);
            consumedUnits = XmlSerializationHelper.ReadIntAttribute(reader, consumedUnitsAttr, null, false);
            displayName = XmlSerializationHelper.ReadStringAttribute(reader, displayNameAttr, null, false);
            // The reader is moved past the element once the attributes are read.
            isUnavailable = XmlSerializationHelper.ReadBoolAttribute(reader, isUnavailableAttr, null, false);
            reader.Skip();
        }

        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // A field holding its default value is not written, so an empty Guid, a null or empty
            // string, a zero count or a false flag produces no attribute.
            if (skuId != Guid.Empty)
            {
                XmlSerializationHelper.WriteGuidAttribute(writer, skuIdAttr, null, skuId);
            }
            if (!string.IsNullOrEmpty(accountSkuId))
            {
                writer.WriteAttributeString(accountSkuIdAttr, null, accountSkuId);
            }
            if (!string.IsNullOrEmpty(skuPartNumber))
            {
                writer.WriteAttributeString(skuPartNumberAttr, null, skuPartNumber);
            }
            if (totalUnits != 0)
            {
                XmlSerializationHelper.WriteIntAttribute(writer, totalUnitsAttr, null, totalUnits);
            }
            if (consumedUnits != 0)
            {
                XmlSerializationHelper.WriteIntAttribute(writer, consumedUnitsAttr, null, consumedUnits);
            }
            if (!string.IsNullOrEmpty(displayName))
            {
                writer.WriteAttributeString(displayNameAttr, null, displayName);
            }
            if (isUnavailable)
            {
                XmlSerializationHelper.WriteBoolAttribute(writer, isUnavailableAttr, null, isUnavailable);
            }
        }

        #endregion

        #region Comparison and hashing

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var info = obj as AdmM365SkuInfo;
            if (info == null)
            {
                return false;
            }

            // Strings are compared ordinally, so display names that differ only by case make two
            // different SKUs here.
            return this.skuId.Equals(info.skuId) &&
                   string.Equals(this.accountSkuId, info.accountSkuId, StringComparison.Ordinal) && 
                   string.Equals(this.skuPartNumber, info.skuPartNumber, StringComparison.Ordinal) &&
                   this.totalUnits == info.totalUnits &&
                   this.consumedUnits == info.consumedUnits &&
                   string.Equals(this.displayName, info.displayName, StringComparison.Ordinal) &&
                   this.isUnavailable == info.isUnavailable
                ;
        }

        public override int GetHashCode()
        {
            // unchecked lets the repeated multiply-by-397 and XOR wrap around instead of throwing
            // on overflow in a checked build.
            unchecked
            {
                var result = this.skuId.GetHashCode();
                result = (result * 397) ^ (accountSkuId != null ? accountSkuId.GetHashCode() : 0);
                result = (result * 397) ^ (skuPartNumber != null ? skuPartNumber.GetHashCode() : 0);
                result = (result * 397) ^ this.totalUnits;
                result = (result * 397) ^ this.consumedUnits;
                result = (result * 397) ^ (displayName != null ? displayName.GetHashCode() : 0);
                result = (result * 397) ^ this.isUnavailable.GetHashCode();
                return result;
            }
        }

        #endregion

        public static AdmM365SkuInfo CreateUnavailableSkuInfo(string skuPartNumber)
        {
            // Builds a placeholder known only by its part number: an empty Guid, no account SKU
            // id, zero units, a display name looked up from the part number, and isUnavailable
            // set. WriteXml then emits at most the part number, display name and unavailable
            // attributes.
            return new AdmM365SkuInfo(Guid.Empty, null, skuPartNumber, 0, 0,
                ServiceDisplayNameProvider.GetServicePlanDisplayName(skuPartNumber)) {
                    isUnavailable = true
                };
        }

        #region Private data

        /// <summary>
        /// These names are shared by GetSchema, ReadXml and WriteXml, so changing one changes the
        /// XML format.
        /// </summary>
        private const string xsdTypeName = "M365SkuInfo";

        private const string skuIdAttr = "skuId";
        private const string accountSkuIdAttr = "accountSkuId";
        private const string skuPartNumberAttr = "skuPartNumber";
        private const string totalUnitsAttr = "totalUnits";
        private const string consumedUnitsAttr = "consumedUnits";
        private const string displayNameAttr = "displayName";
        private const string isUnavailableAttr = "isUnavailable";

        private Guid skuId;
        private string accountSkuId, skuPartNumber;
        private int totalUnits, consumedUnits;
        private string displayName;
        private bool isUnavailable;

        #endregion
    }
}
