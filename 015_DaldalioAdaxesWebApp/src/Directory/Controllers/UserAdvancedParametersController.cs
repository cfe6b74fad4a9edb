namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
using System.Threading.Tasks;
using System.Web.Http;
using Common.Core;
using Common.Directory;
using Common.Directory.Controllers;
using Common.Directory.Operations;
using Common.Directory.UserAdvancedParameters;
using Configuration.Restrictors;
using Operations;

/// <summary>
/// Provides a set of API methods for directory objects operations.
/// </summary>
public class UserAdvancedParametersController : DirectoryObjectOperationsController
{
    /// <summary>
    /// Initializes a new instance of the UserAdvancedParametersController class.
    /// </summary>
    /// <param name="admObjectProvider">ADO object provider.</param>
    /// <param name="configurationRestrictor">Configuration restrictor (lockdown mode).</param>
    /// <param name="operationExecutor">Directory operations executor.</param>
    public UserAdvancedParametersController(IAdmObjectProvider admObjectProvider,
        IAppConfigurationRestrictor configurationRestrictor,
        IDirectoryOperationExecutor operationExecutor)
        : base(admObjectProvider, configurationRestrictor, operationExecutor)
    {
    }

    /// <summary>
    /// Method gets all advanced user parameters of user object.
    /// </summary>
    /// <param name="key">User object key.</param>
    /// <returns>Task contained <see cref="UserAdvancedParametersModel"/>.</returns>
    [HttpGet]
    public async Task<UserAdvancedParametersModel> GetUserAdvancedParameters(DirectoryObjectKey key)
    {
        this.EnsureThatNotNull(key, "key");
        // Checked before loading the object, so lockdown mode refuses the request without touching
        // the directory.
        EnsureOperationIsAllowed(this.ConfigurationRestrictor.ModifyUserAdvancedParams);

        var admUser = (IAdmUserWrapper)await this.GetAdmTopWrapperAsync(key);

        // The call is synchronous; wrapping it in Task.FromResult only matches the async
        // signature.
        return await Task.FromResult(admUser.GetUserAdvancedParameters());
    }

    /// <summary>
    /// Method sets all advanced user parameters of user object.
    /// </summary>
    /// <param name="key">User object key.</param>
    /// <param name="userAdvancedParameters">User advacned paramters.<see cref="UserAdvancedParametersModel"/>.</param>
    /// <returns>Task contained <see cref="OperationResult"/>.</returns>
    [HttpPost]
    public async Task<OperationResult> SetUserAdvancedParameters(DirectoryObjectKey key, UserAdvancedParametersModel userAdvancedParameters)
    {
        this.EnsureThatNotNull(key, "key");
        this.EnsureThatNotNull(userAdvancedParameters, "userAdvancedParameters");
        // The same lockdown switch guards both reading and writing these options.
        EnsureOperationIsAllowed(this.ConfigurationRestrictor.ModifyUserAdvancedParams);

        var admUser = (IAdmUserWrapper)await this.GetAdmTopWrapperAsync(key);

        // Going through the executor instead of calling the wrapper directly keeps the shared
        // operation handling.
        return await this.OperationExecutor.ExecuteOperationAsync(new EditUserAdvancedParametersOperation(admUser, userAdvancedParameters));
    }
}
}
