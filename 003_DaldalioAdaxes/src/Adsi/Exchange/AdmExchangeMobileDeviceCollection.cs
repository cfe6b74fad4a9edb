/*
 * Holds the mobile devices and optional warnings returned by one retrieval, exposes them by index
 * or by enumeration through the interop interface, and converts the whole collection to and from
 * XML. Internal code fills an instance with Add and SetWarnings. ToXml copies the list and any
 * non-empty warnings into an AdmExchangeMobileDeviceCollectionXmlDocument and passes it to the XML
 * serializer helper. FromXml reverses that, and leaves either part unset when the XML lacks it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    using Exchange = Daldalio.Adaxes.Interop.Adsi.Exchange;

    /// <summary>
    /// Represents a collection of <see cref="AdmExchangeMobileDevice"/>.
    /// </summary>
    [Serializable]
    public sealed class AdmExchangeMobileDeviceCollection : Exchange.IAdmExchangeMobileDeviceCollection,
        IEnumerable<AdmExchangeMobileDevice>
    {
        /// <summary>
        /// Owned list behind Count, GetItemByIndex and enumeration; Add refuses null devices.
        /// </summary>
        private List<AdmExchangeMobileDevice> mobileDevices = new List<AdmExchangeMobileDevice>();
        /// <summary>
        /// SetWarnings stores null rather than an empty array, and both IsEmpty and GetWarnings
        /// treat null as meaning no warnings.
        /// </summary>
        private string[] warnings;


        #region IEnumerable

        /// <summary>
        /// Non-generic enumeration forwards to the typed enumerator, so both walk the same list.
        /// </summary>
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>The enumerator object.</returns>
        public IEnumerator<AdmExchangeMobileDevice> GetEnumerator()
        {
            return this.mobileDevices.GetEnumerator();
        }

        #endregion IEnumerable


        /// <summary>
        /// Gets a number of items in the collection.
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get { return this.mobileDevices.Count; }
        }

        /// <inheritdoc/>
        public Exchange.IAdmExchangeMobileDevice GetItemByIndex(int indexArg)
        {
            // Returns the device typed as the interop interface; an index outside 0..Count-1 makes
            // the List indexer throw ArgumentOutOfRangeException.
            return this.mobileDevices[indexArg];
        }

        /// <inheritdoc/>
        public string[] GetWarnings()
        {
            // Callers always get an array, empty when no warnings are set, never null.
            if (this.warnings == null)
            {
                return new string[0];
            }
            // Returns a copy so callers cannot change the stored warnings array.
            return (string[])this.warnings.Clone();
        }


        internal bool IsEmpty
        {
            // True only when there are no devices and warnings is null; a collection that carries
            // only warnings is not empty.
            get { return this.mobileDevices.Count == 0 && this.warnings == null; }
        }

        internal void Add(AdmExchangeMobileDevice mobileDevice)
        {
            if (mobileDevice == null)
            {
                throw new ArgumentNullException(nameof(mobileDevice));
            }

            this.mobileDevices.Add(mobileDevice);
        }

        internal void SetWarnings(IList<string> warningsArg)
        {
            // Clears first so that a null or empty list removes any earlier warnings; for example,
            // SetWarnings(new List<string>()) leaves warnings null.
            this.warnings = null;
            if (warningsArg != null && warningsArg.Count > 0)
            {
                // ToArray copies, so later changes to the caller's list do not reach this
                // collection.
                this.warnings = warningsArg.ToArray();
            }
        }


        internal static string ToXml(AdmExchangeMobileDeviceCollection instance)
        {
            AdmExchangeMobileDeviceCollectionXmlDocument xmlDoc =
                new AdmExchangeMobileDeviceCollectionXmlDocument();

            xmlDoc.MobileDevices = instance.mobileDevices.ToArray();

            // Leaving Warnings null when there are none keeps the warnings element out of the XML,
            // so FromXml then leaves warnings null.
            if (instance.warnings != null && instance.warnings.Length > 0)
            {
                xmlDoc.Warnings = instance.warnings;
            }


            return XmlSerializationHelper.SerializeObjectByXmlSerializer(xmlDoc, false, false);
        }

        internal static AdmExchangeMobileDeviceCollection FromXml(string xml)
        {
            AdmExchangeMobileDeviceCollectionXmlDocument xmlDoc =
                XmlSerializationHelper.
                    DeserializeObjectByXmlSerializer<AdmExchangeMobileDeviceCollectionXmlDocument>(xml);


            AdmExchangeMobileDeviceCollection instance = new AdmExchangeMobileDeviceCollection();

            // A document without a devices element yields null here, which gives an empty list
            // rather than an error.
            if (xmlDoc.MobileDevices != null)
            {
                instance.mobileDevices.AddRange(xmlDoc.MobileDevices);
            }

            if (xmlDoc.Warnings != null)
            {
                instance.warnings = xmlDoc.Warnings;
            }

            return instance;
        }
    }


    /// <summary>
    /// Represents the XML document of the <see cref="AdmExchangeMobileDeviceCollection"/>.
    /// </summary>
    [XmlRoot("mobileDevices", Namespace = XmlSerializationHelper.AdaxesCoreNamespace)]
    public class AdmExchangeMobileDeviceCollectionXmlDocument
    {
        private AdmExchangeMobileDevice[] mobileDevices;
        private string[] warnings;


        /// <summary>
        /// Gets or sets an array of mobile devices.
        /// </summary>
        [XmlArray("devices", Namespace = XmlSerializationHelper.AdaxesCoreNamespace)]
        [XmlArrayItem("add")]
        public AdmExchangeMobileDevice[] MobileDevices
        {
            get { return this.mobileDevices; }
            set { this.mobileDevices = value; }
        }

        /// <summary>
        /// Gets or sets an array of warnings that occurred during mobile device collection
        /// retrieval.
        /// </summary>
        [XmlArray("warnings", Namespace = XmlSerializationHelper.AdaxesCoreNamespace)]
        [XmlArrayItem("add")]
        public string[] Warnings
        {
            get { return this.warnings; }
            set { this.warnings = value; }
        }
    }
}
