using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Represents the operation must be performed with ADSI PrincipalContext instance managed by application
    /// </summary>
    public interface IPrincipalContextOperation
    {
        #region Methods

        /// <summary>
        /// Executes the operation with PrincipalContext managed by application
        /// </summary>
        /// <param name="authenticationData">The authentication data used to create PrincipalContext</param>
        void Execute(object authenticationData);

        /// <summary>
        /// Executes the operation with PrincipalContext managed by application asynchronously
        /// </summary>
        /// <param name="authenticationData">The authentication data used to create PrincipalContext</param>
        Task ExecuteAsync(object authenticationData); 
        
        #endregion
    }
}
