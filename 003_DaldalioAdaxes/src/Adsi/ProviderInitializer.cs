using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using System.Diagnostics;
using SlLogMessagesAdsi = Daldalio.Adaxes.Utils.SystemLog.LogMessagesAdsi;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Performs an initialization of the assembly before it is first used.
    /// </summary>
    public static class ProviderInitializer
    {
        /// <summary>
        /// Set to null after initialization. Later calls see isInitialized and never reach the
        /// lock; a thread that read the flag as false just before it was set locks on a fresh
        /// object instead and then sees the flag as true.
        /// </summary>
        private static object objectLock = new object();
        private static volatile bool isInitialized;

        /// <summary>
        /// Performs an initialization of the assembly.
        /// </summary>
        public static void Initialize()
        {
            if (!isInitialized)
            {
                lock (objectLock ?? new object())
                {
                    if (!isInitialized)
                    {
                        PrivateInitialize();
                        // The flag is set only after every step succeeds, so a failed
                        // initialization is attempted again on the next call.
                        isInitialized = true;

                        objectLock = null;
                    }
                }
            }
        }

        private static void PrivateInitialize()
        {
            // The order matters: the platform check runs first, and the logger must exist before
            // remoting, which logs while it initializes. The platform check guards the .NET Framework
            // build alone; the net10.0 build is made for the runtimes the check refuses.
#if NETFRAMEWORK
            EnsureAssemblyCanBeLoaded();
#endif

            InitializeLogger();

            InitializeRemoting();

            AssemblyVersionRedirector.Initialize();
        }

        /// <summary>
        /// Checks whether the current assembly is loaded correctly.
        /// </summary>
        private static void EnsureAssemblyCanBeLoaded()
        {
            // This type is only found in .NET Core and later runtimes; finding it means the
            // assembly is running on a runtime other than the .NET Framework.
            const string failinngTypeName = "System.Runtime.Loader.AssemblyLoadContext";
            if (Type.GetType(failinngTypeName) != null)
            {
                // This is done to make it more understandable for the user why the code has failed.
                if (IsCalledFromPowerShell())
                {
                    throw new PlatformNotSupportedException(AdsiStrings.ErrorCannotLoadFrameworkAssembly);
                }
                else
                {
                    throw new PlatformNotSupportedException();
                }
            }
        }

        /// <summary>
        /// Checks if the code is executed in PowerShell.
        /// </summary>
        /// <returns>
        /// True if the code is executed in PowerShell; otherwise, false.
        /// </returns>
        public static bool IsCalledFromPowerShell()
        {
            // This only checks that the variable is set. A process started from a PowerShell
            // session inherits it, so the result can be true outside PowerShell too.
            const string psModulePathVariable = "PSModulePath";
            if (Environment.GetEnvironmentVariable(psModulePathVariable) != null)
            {
                return true;
            }

            return false;
        }

        private static void InitializeLogger()
        {
            // Removes every listener already registered in the process, including the default one,
            // before adding this library's listener.
            Trace.Listeners.Clear();

            var admTraceListener = new AdmTraceListener();
            Trace.Listeners.Add(admTraceListener);

            if (!Logger.HasSubscribers)
            {
                DebugLogListener.Initialize();
            }

            SlLogMessagesAdsi.Initialize();
        }

        private static void InitializeRemoting()
        {
            const int logTypeLoadingConfiguration = 1;

            // Remoting infrastructure depends on the logger because in 
            // the process of initialization the logger is used. Thus the 
            // logger is initialized globally - before the remoting.
            
            if (RemotingClientProvider.Instance == null)
            {
                string configFilePath = GetConfigFilePath();

                if (!string.IsNullOrEmpty(configFilePath))
                {
                    Logger.Log(logTypeLoadingConfiguration, configFilePath, null);
                }

                RemotingClientProvider.EnsureInitializedByDefault(configFilePath);
            }

            ClientLifetimeGuard.Initialize();
        }


        private static string GetConfigFilePath()
        {
            string configFilePath =
                FileFinder.FindFile(
                Assembly.GetExecutingAssembly().ManifestModule.Name + ".config");

            if (configFilePath == null || !File.Exists(configFilePath))
            {
                return null;
            }

            return configFilePath;
        }

        private static class AssemblyVersionRedirector
        {
            /// <summary>
            /// Lookups ignore case. Requests for an older version of a listed assembly are sent to
            /// the version given here.
            /// </summary>
            private static Dictionary<string, Version> map = new Dictionary<string, Version>(StringComparer.OrdinalIgnoreCase)
            {
                { "System.Runtime.CompilerServices.Unsafe", new Version(6, 0, 0, 0) }
            };
            public static void Initialize()
            {
                AppDomain.CurrentDomain.AssemblyResolve += (object source, ResolveEventArgs args) =>
                {
                    var requestedAssemblyName = new AssemblyName(args.Name);
                    if (string.IsNullOrEmpty(requestedAssemblyName.Name))
                    {
                        return null;
                    }

                    // Requests for the same or a newer version are left to other resolvers; a null
                    // return tells the runtime this handler did not resolve the assembly.
                    if (map.TryGetValue(requestedAssemblyName.Name, out var requiredVersion) && requestedAssemblyName.Version < requiredVersion)
                    {
                        requestedAssemblyName.Version = requiredVersion;
                        try
                        {
                            // A failed load is ignored so that the runtime reports its own
                            // resolution failure for the original request.
                            return Assembly.Load(requestedAssemblyName.ToString());
                        }
                        catch (Exception)
                        {
                        }
                    }

                    return null;
                };
            }
        }
    }
}
