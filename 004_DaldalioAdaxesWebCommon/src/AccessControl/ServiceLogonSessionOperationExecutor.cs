/*
 * Runs principal-context operations by passing one fixed IAdmLogonSession as their authentication
 * data, both synchronously and asynchronously.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Provides operations on behalf of account the WebUI application is running under.
    /// </summary>
    public class ServiceLogonSessionOperationExecutor : IPrincipalContextOperationExecutor
    {
        private readonly IAdmLogonSession serviceLogonSession;

        public ServiceLogonSessionOperationExecutor(IAdmLogonSession serviceLogonSession)
        {
            this.serviceLogonSession = serviceLogonSession;
        }

        public void Execute(IPrincipalContextOperation operation)
        {
            ExceptionHelper.ThrowIfNull(operation, "operation");

            // An operation that receives an IAdmLogonSession, such as the one in
            // AdmLogonSessionFactory, uses it directly instead of creating a session from a
            // NetworkCredential.
            operation.Execute(serviceLogonSession);
        }
        
        public Task ExecuteAsync(IPrincipalContextOperation operation)
        {
            ExceptionHelper.ThrowIfNull(operation, "operation");

            return operation.ExecuteAsync(serviceLogonSession);
        }
    }
}
