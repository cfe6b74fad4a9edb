/*
 * Holds three facts about a configuration restore, namely the version it was restored from and two
 * flags, and converts them to and from one XML element carrying them as attributes. The version is
 * kept as a Version object but crosses XML only as text through RestoredFromText, because
 * RestoredFrom is ignored by the serializer and has no setter. Deserialize turns null, empty or
 * unreadable input into null instead of an exception.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes
{
    [XmlRoot("restoreConfigurationInfo", Namespace = "http://daldalio.com/adaxes")]
    public class InitRestoreConfigurationInfo
    {
        private Version restoredFrom;
        private bool credentialsRestored;
        private bool restoreApprovalRequests;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create the object before it
        /// assigns the attribute properties one by one.
        /// </summary>
        public InitRestoreConfigurationInfo()
        {
        }

        public InitRestoreConfigurationInfo(Version restoredFrom, bool credentialsRestored, bool restoreApprovalRequests)
        {
            if (restoredFrom == null)
            {
                throw new ArgumentNullException(nameof(restoredFrom));
            }
            this.restoredFrom = restoredFrom;
            this.credentialsRestored = credentialsRestored;
            this.restoreApprovalRequests = restoreApprovalRequests;
        }

        [XmlIgnore]
        public Version RestoredFrom
        {
            get { return restoredFrom; }
        }

        [XmlAttribute("restoredFrom")]
        public string RestoredFromText
        {
            get { return restoredFrom.ToString(); }
            // The Version constructor parses dotted text such as "3.1.2", and malformed text makes
            // it throw, which Deserialize reports as null.
            set { restoredFrom = new Version(value); }
        }

        [XmlAttribute("credentialsRestored")]
        public bool CredentialsRestored
        {
            get { return credentialsRestored; }
            set { credentialsRestored = value; }
        }

        [XmlAttribute("restoreApprovalRequests")]
        public bool RestoreApprovalRequests
        {
            get { return restoreApprovalRequests; }
            set { restoreApprovalRequests = value; }
        }

        public static InitRestoreConfigurationInfo Deserialize(string? xml)
        {
            if (String.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                return XmlSerializationHelper.DeserializeObjectByXmlSerializer<InitRestoreConfigurationInfo>(xml);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string Serialize()
        {
            return XmlSerializationHelper.SerializeObjectByXmlSerializer(this, false, false);
        }
    }
}
