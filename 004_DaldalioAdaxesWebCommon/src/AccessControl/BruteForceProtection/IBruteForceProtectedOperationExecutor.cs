using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    /// <summary>
    /// Defines the interface for executors 
    /// of the operations protected from brute force attacks
    /// </summary>
    public interface IBruteForceProtectedOperationExecutor
    {
        /// <summary>
        /// Executes the specified operation
        /// with brute force protection looking 
        /// </summary>
        /// <param name="operation">The operation to execute</param>
        Task Execute(IProtectableOperation operation);
    }
}
