namespace Daldalio.Adaxes.Web.Common.Utils
{
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Web.Core.Utils;

    /// <summary>
    /// Implements environment settings methods 
    /// </summary>
    public class EnvironmentUtils : IEnvironmentUtils
    {
        /// <summary>
        /// Gets current computer's domain.
        /// </summary>
        /// <returns>
        /// Returns computer domain. 
        /// </returns>
        public string GetCurrentComputerDomain()
        {
            // The null argument is passed straight to the native call; what it returns when the
            // computer is not joined to a domain depends on SafeNativeMethods.
            return SafeNativeMethods.GetComputerDomainName(null);
        }
    }
}
