using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory.PasswordSelfService
{
    /// <summary>
    /// Provides methods to call adm.PasswordSelfServiceOps methods 
    /// using access tokens for authorization
    /// </summary>
    public interface IAdmPasswordSelfServiceOpsWrapper : IAdmTopWrapper 
    {
        /// <summary>
        /// Gets the PSS enrollment status for the user
        /// </summary>
        Task<PssStatus> GetStatus();

        /// <summary>
        /// Enrolls the user
        /// </summary>
        /// <param name="pssEnrollModel">The enroll model</param>
        Task<OperationResult> EnrollUser(PssEnrollmentModel pssEnrollModel);

        /// <summary>
        /// Disenrolls the user
        /// </summary>
        Task<OperationResult> DisenrollUser();
    }
}
