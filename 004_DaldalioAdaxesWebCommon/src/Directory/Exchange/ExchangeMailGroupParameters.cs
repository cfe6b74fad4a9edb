using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Exchange parameters for a mail-enabled group.
    /// </summary>
    public class ExchangeMailGroupParameters : ExchangeMailParameters
    {
        /// <summary>
        /// Gets the type of Exchange parameters.
        /// </summary>
        public override ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType
        {
            // Fixed per subclass so a caller holding the base type can tell which parameter kind
            // it has before casting.
            get
            {
                return ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_GROUP;
            }
        }

        private ExchangeConfigurationObjectIdentifier expansionServer;
        /// <summary>
        /// Gets and sets the Exchange server that's designated to expand the group.
        /// </summary>
        public ExchangeConfigurationObjectIdentifier ExpansionServer
        {
            get
            {
                return expansionServer;
            }
            set
            {
                // The flag is raised before the value is stored and on every assignment, even when
                // the new value equals the old one or is null, so assigning null still marks the
                // server for change.
                expansionServerModificationEnabled = true;
                expansionServer = value;
            }
        }
        /// <summary>
        /// Stays false until the setter runs; nothing in this class clears it, so once set the
        /// property is applied on every later use of the same instance.
        /// </summary>
        private bool expansionServerModificationEnabled;
        /// <summary>
        /// Gets whether <see cref="ExpansionServer"/> must be modified.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool ExpansionServerModificationEnabled
        {
            get
            {
                return expansionServerModificationEnabled;
            }
        }

        private bool reportToManager;
        /// <summary>
        /// Gets and sets whether to send delivery status notifications to message originator's manager.
        /// </summary>
        public bool ReportToManager
        {
            get
            {
                return reportToManager;
            }
            set
            {
                // A value of false is a real setting here; only this flag separates "turn it off"
                // from "leave it alone".
                reportToManagerModificationEnabled = true;
                reportToManager = value;
            }
        }
        private bool reportToManagerModificationEnabled;
        /// <summary>
        /// Gets whether <see cref="ReportToManager"/> must be modified.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool ReportToManagerModificationEnabled
        {
            get
            {
                return reportToManagerModificationEnabled;
            }
        }

        private bool reportToOriginator;
        /// <summary>
        /// Gets and sets whether to send delivery status notifications to message originator.
        /// </summary>
        public bool ReportToOriginator
        {
            get
            {
                return reportToOriginator;
            }
            set
            {
                // Same pattern as ReportToManager: false with the flag raised means "turn off",
                // false without it means "unchanged".
                reportToOriginatorModificationEnabled = true;
                reportToOriginator = value;
            }
        }
        private bool reportToOriginatorModificationEnabled;
        /// <summary>
        /// Gets whether <see cref="ReportToOriginator"/> must be modified.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool ReportToOriginatorModificationEnabled
        {
            get
            {
                return reportToOriginatorModificationEnabled;
            }
        }

        private bool sendOofMessageToOriginator;
        /// <summary>
        /// Gets and sets whether to send out-of-office messages to message originator.
        /// </summary>
        public bool SendOofMessageToOriginator
        {
            get
            {
                return sendOofMessageToOriginator;
            }
            set
            {
                // Any assignment, including one from the deserializer, counts as a change request.
                sendOofMessageToOriginatorModificationEnabled = true;
                sendOofMessageToOriginator = value;
            }
        }
        private bool sendOofMessageToOriginatorModificationEnabled;
        /// <summary>
        /// Gets whether <see cref="SendOofMessageToOriginator"/> must be modified.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool SendOofMessageToOriginatorModificationEnabled
        {
            get
            {
                return sendOofMessageToOriginatorModificationEnabled;
            }
        }
    }
}
