/*
 * Builds the installer that install tools run for the Adaxes Windows service. The username picks
 * the account the service process runs under: one of two built-in accounts, or a named user with
 * its password. The service is set to start automatically, and an event log source is registered
 * with it.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Daldalio.Adaxes.Service
{
    /// <summary>
    /// This attribute lets installation tools find and run this installer from the assembly.
    /// </summary>
    [RunInstaller(true)]
    public class ADMServicesInstaller : Installer
    {
        private const string networkServiceAccount = "NetworkService";
        private const string localSystemAccount = "LocalSystem";

        /// <summary>
        /// Null credentials match neither built-in name, so they fall into the named-user branch.
        /// </summary>
        public ADMServicesInstaller()
            : this(null, null)
        {
        }

        public ADMServicesInstaller(string username, string password)
        {
            var processInstaller = new ServiceProcessInstaller();

            // Ordinal comparison is exact and case-sensitive, so "networkservice" is treated as a
            // user name.
            if (StringComparer.Ordinal.Equals(username, networkServiceAccount))
            {
                processInstaller.Account = ServiceAccount.NetworkService;
            }
            else if (StringComparer.Ordinal.Equals(username, localSystemAccount))
            {
                processInstaller.Account = ServiceAccount.LocalSystem;
            }
            else
            {
                // Specify the username and passowrd through the service installer
                processInstaller.Account = ServiceAccount.User;
                processInstaller.Password = password;
                processInstaller.Username = username;
            }

            ServiceInstaller serviceInstaller = new ServiceInstaller();
            serviceInstaller.ServiceName = "Daldalio Adaxes Service";
            serviceInstaller.StartType = ServiceStartMode.Automatic;

            AdaxesEventLogInstaller eventLogInstaller = new AdaxesEventLogInstaller();
            eventLogInstaller.Source = "Adaxes Service";

            // All three installers are added to one collection and run together when this
            // installer runs.
            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
            Installers.Add(eventLogInstaller);
        }
    }
}
