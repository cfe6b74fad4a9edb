namespace Daldalio.Adaxes.ApprovalRequests
{
    using System;
    using System.Configuration;
    using System.Xml.Serialization;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Backend;
    using Daldalio.Adaxes.Configuration;

    /// <summary>
    /// Configuration for Approval Requests mechanism
    /// </summary>
    [XmlRoot(Namespace = "http://daldalio.com/adaxes/config", ElementName = "approvalRequests")]
    [XmlType(Namespace = "http://daldalio.com/adaxes/config", TypeName = "ApprovalRequestsSection")]
    public sealed class ApprovalRequestConfig
    {
        /// <summary>
        /// Indicates the name of a config section.
        /// </summary>
        public const string SectionName = "daldalio.adaxes/approvalRequests";

        /// <summary>
        /// Object to lock on during initialization.
        /// </summary>
        private static readonly object objectLock = new object();

        /// <summary>
        /// The singleton instance of configuration.
        /// </summary>
        private static ApprovalRequestConfig current;

        /// <summary>
        /// Relative path to a container which contains Approval Request objects.
        /// </summary>
        private string topContainerRdn;

        /// <summary>
        /// Absolute path to a container which contains Approval Request objects.
        /// </summary>
        private AdsPath topContainerPath;

        /// <summary>
        /// These three settings are filled by XmlSerializer from the config section, through their
        /// element names.
        /// </summary>
        private bool sendNotificationsToApprovers;

        private bool sendNotificationsToRequestor;

        private int processRequestsIntervalMsec;

        /// <summary>
        /// Gets or sets a relative path to the configuration container
        /// for all approval requests objects.
        /// </summary>
        [XmlElement(ElementName = "topContainerRdn")]
        public string TopContainerRdn
        {
            get { return this.topContainerRdn; }
            // Setting the RDN also recomputes the absolute path under the replicated configuration
            // container. This requires BackendInfo.Current to be ready when the section is
            // deserialized.
            set
            {
                this.topContainerRdn = value;
                this.topContainerPath =
                    BackendInfo.Current.ReplicatedPartition.ConfigurationContainerPath.CreateChildPath(
                    this.topContainerRdn);
            }
        }

        /// <summary>
        /// Gets the container which contains the Approval Requests objects.
        /// </summary>
        [XmlIgnore]
        public AdsPath TopContainerPath
        {
            get { return this.topContainerPath; }
        }

        [XmlElement(ElementName = "sendNotificationsToApprovers")]
        public bool SendNotificationsToApprovers
        {
            get { return this.sendNotificationsToApprovers; }
            set { this.sendNotificationsToApprovers = value; }
        }

        [XmlElement(ElementName = "sendNotificationsToRequestor")]
        public bool SendNotificationsToRequestor
        {
            get { return this.sendNotificationsToRequestor; }
            set { this.sendNotificationsToRequestor = value; }
        }

        /// <summary>
        /// The period in miliseconds which processing approval requests routine
        /// waits between client attempts to handle approval requests.
        /// </summary>
        [XmlElement(ElementName = "processRequestsIntervalMsec")]
        public int ProcessRequestsIntervalMsec
        {
            get { return this.processRequestsIntervalMsec; }
            set { this.processRequestsIntervalMsec = value; }
        }

        /// <summary>
        /// Gets a singleton configuration instance.
        /// </summary>
        public static ApprovalRequestConfig Current
        {
            // Double-checked lazy load. A missing section or one of the wrong type throws on every
            // access until it is present, because null is never cached.
            get
            {
                if (current == null)
                {
                    lock (objectLock)
                    {
                        if (current == null)
                        {
                            current = ConfigurationManager.GetSection(SectionName) as ApprovalRequestConfig;

                            if (current == null)
                            {
                                throw new Daldalio.Adaxes.Configuration.ConfigurationSectionMissingException(SectionName);
                            }
                        }
                    }
                }

                return current;
            }
        }
    }
}
