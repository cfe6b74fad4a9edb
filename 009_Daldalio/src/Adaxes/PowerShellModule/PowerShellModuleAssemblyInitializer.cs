namespace Daldalio.Adaxes.PowerShellModule
{
    using System.Management.Automation;

    using Daldalio.Adaxes.Adsi;

    /// <summary>
    /// Initialization of the Daldalio.Adaxes.PowerShellModule assembly.
    /// </summary>
    public class PowerShellModuleAssemblyInitializer : IModuleAssemblyInitializer
    {
        /// <summary>
        /// Called by Powershell before loading this module.
        /// </summary>
        public void OnImport()
        {
            // Runs once when the shell imports the module, so the provider is set up before any
            // cmdlet of the module can run.
            ProviderInitializer.Initialize();
        }
    }
}
