using System;
using System.ServiceProcess;
using System.Threading;

namespace Daldalio.Adaxes.Service
{
    /// <summary>
    /// The Windows service that the installer (ADMServicesInstaller) registers, with its log in the
    /// event log source the installer adds. Its start starts the remoting listener and leaves the
    /// start-up steps (Initializer.Startup, which can block) to a background thread: clients reach
    /// the listener while the service is still initializing. The start and stop are static, as the
    /// service's state is (Initializer), so a run without the service control manager, where
    /// ServiceBase cannot be created, runs the same ones.
    /// </summary>
    public class AdaxesService : ServiceBase
    {
        public const string Name = "Daldalio Adaxes Service";

        private EventLogListener eventLogListener;

        public AdaxesService()
        {
            ServiceName = Name;
        }

        protected override void OnStart(string[] args)
        {
            eventLogListener = new EventLogListener(EventLogListener.ServiceSource);
            eventLogListener.Subscribe();

            Start();
        }

        protected override void OnStop()
        {
            Shutdown();

            eventLogListener.Unsubscribe();
            eventLogListener.Dispose();
        }

        internal static void Start()
        {
            // Reads the remoting channel from Daldalio.Adaxes.Service.dll.config beside the program.
            Initializer.InitializeRemoting(AppDomain.CurrentDomain.BaseDirectory, typeof(AdaxesService).Assembly.ManifestModule);

            new Thread(Startup) { Name = "Service startup", IsBackground = true }.Start();
        }

        internal static void Shutdown()
        {
            Initializer.Shutdown();
        }

        /// <summary>
        /// A step that fails ends the start-up; the failure (the step is in its stack trace) goes
        /// to the service's log.
        /// </summary>
        private static void Startup()
        {
            try
            {
                Initializer.Startup();
            }
            catch (Exception ex)
            {
                Logger.Log(MessageType.Error, ex);
            }
        }
    }
}
