/*
 * Mutable bag of fifteen per-user settings, mostly integer flags and limits plus object-typed path
 * and program values. The parameterless constructor sets five flags to 1 and leaves the rest at 0
 * or null. Json.NET instead fills every field through the JsonConstructor, matching parameter
 * names to JSON properties. Each property reads and writes its field directly with no checks.
 */
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public sealed class UserParametersValue
    {
        private int allowLogon;
        private int brokenConnectionAction;
        private int connectClientDrivesAtLogon;
        private int connectClientPrintersAtLogon;
        private int defaultToMainPrinter;
        private int enableRemoteControl;
        /// <summary>
        /// homeDirectory, initialProgram, profilePath and workDirectory are typed object, so
        /// Json.NET passes in whatever token the JSON holds rather than a string.
        /// </summary>
        private object homeDirectory;
        /// <summary>
        /// homeDrive alone among the text-like values is typed string.
        /// </summary>
        private string homeDrive;
        private object initialProgram;
        private int maxConnectionTime;
        private int maxDisconnectionTime;
        private int maxIdleTime;
        private object profilePath;
        private int reconnectionAction;
        private object workDirectory;

        /// <summary>
        /// allowLogon, connectClientDrivesAtLogon, connectClientPrintersAtLogon,
        /// defaultToMainPrinter and enableRemoteControl start at 1; the other ints stay 0, and the
        /// object and string fields stay null.
        /// </summary>
        public UserParametersValue()
        {
            allowLogon = 1;
            connectClientDrivesAtLogon = 1;
            connectClientPrintersAtLogon = 1;
            defaultToMainPrinter = 1;
            enableRemoteControl = 1;
        }

        /// <summary>
        /// Each parameter goes straight to its field. A property missing from the JSON leaves its
        /// parameter at the type default, so an absent flag becomes 0 here, not the 1 the
        /// parameterless constructor would give.
        /// </summary>
        [JsonConstructor]
        public UserParametersValue(int allowLogon, int brokenConnectionAction, int connectClientDrivesAtLogon, int connectClientPrintersAtLogon, int defaultToMainPrinter, int enableRemoteControl, object homeDirectory, string homeDrive, object initialProgram, int maxConnectionTime, int maxDisconnectionTime, int maxIdleTime, object profilePath, int reconnectionAction, object workDirectory)
        {
            this.allowLogon = allowLogon;
            this.brokenConnectionAction = brokenConnectionAction;
            this.connectClientDrivesAtLogon = connectClientDrivesAtLogon;
            this.connectClientPrintersAtLogon = connectClientPrintersAtLogon;
            this.defaultToMainPrinter = defaultToMainPrinter;
            this.enableRemoteControl = enableRemoteControl;
            this.homeDirectory = homeDirectory;
            this.homeDrive = homeDrive;
            this.initialProgram = initialProgram;
            this.maxConnectionTime = maxConnectionTime;
            this.maxDisconnectionTime = maxDisconnectionTime;
            this.maxIdleTime = maxIdleTime;
            this.profilePath = profilePath;
            this.reconnectionAction = reconnectionAction;
            this.workDirectory = workDirectory;
        }

        /// <summary>
        /// Setters accept any int; nothing here restricts the flags to 0 or 1.
        /// </summary>
        public int AllowLogon
        {
            get { return allowLogon; }
            set { allowLogon = value; }
        }

        public int BrokenConnectionAction
        {
            get { return brokenConnectionAction; }
            set { brokenConnectionAction = value; }
        }

        public int ConnectClientDrivesAtLogon
        {
            get { return connectClientDrivesAtLogon; }
            set { connectClientDrivesAtLogon = value; }
        }

        public int ConnectClientPrintersAtLogon
        {
            get { return connectClientPrintersAtLogon; }
            set { connectClientPrintersAtLogon = value; }
        }

        public int DefaultToMainPrinter
        {
            get { return defaultToMainPrinter; }
            set { defaultToMainPrinter = value; }
        }

        public int EnableRemoteControl
        {
            get { return enableRemoteControl; }
            set { enableRemoteControl = value; }
        }

        public object HomeDirectory
        {
            get { return homeDirectory; }
            set { homeDirectory = value; }
        }

        public string HomeDrive
        {
            get { return homeDrive; }
            set { homeDrive = value; }
        }

        public object InitialProgram
        {
            get { return initialProgram; }
            set { initialProgram = value; }
        }

        /// <summary>
        /// The three time limits are plain ints, with no unit or range enforced in this class.
        /// </summary>
        public int MaxConnectionTime
        {
            get { return maxConnectionTime; }
            set { maxConnectionTime = value; }
        }

        public int MaxDisconnectionTime
        {
            get { return maxDisconnectionTime; }
            set { maxDisconnectionTime = value; }
        }

        public int MaxIdleTime
        {
            get { return maxIdleTime; }
            set { maxIdleTime = value; }
        }

        public object ProfilePath
        {
            get { return profilePath; }
            set { profilePath = value; }
        }

        public int ReconnectionAction
        {
            get { return reconnectionAction; }
            set { reconnectionAction = value; }
        }

        public object WorkDirectory
        {
            get { return workDirectory; }
            set { workDirectory = value; }
        }
    }
}
