namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Helper class for accessing AD infrastructure.
    /// </summary>
    public static class ADInfrastructureHelper
    {
        /// <summary>
        /// Returns domain name for the specified computer
        /// </summary>
        /// <param name="computerDnsName">The DNS name of the computer. If null is specified, then the local computer is used.</param>
        /// <returns>Domain name.</returns>
        public static string GetComputerDomainName(string computerDnsName)
        {
            // Passing null queries the local computer.
            return Interop.SafeNativeMethods.GetComputerDomainName(computerDnsName);
        }
    }
}
