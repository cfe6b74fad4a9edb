using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Interface for executors which perform the <see cref="IPrincipalContextOperation"/> operation
    /// </summary>
    public interface IPrincipalContextOperationExecutor
    {
        /// <summary>
        /// Executes the operation
        /// </summary>
        /// <param name="operation">The operation to execute</param>
        void Execute(IPrincipalContextOperation operation);

        /// <summary>
        /// Executes the operation in the asynchronous task
        /// </summary>
        /// <param name="operation">The operation to execute</param>
        Task ExecuteAsync(IPrincipalContextOperation operation);
    }
}
