namespace Daldalio.Adaxes.Web.App.Directory.Operations
{
using System;
using System.Threading.Tasks;
using Common.Core;
using Common.Directory;
using Common.Directory.Operations;
using Common.Directory.UserAdvancedParameters;

/// <summary>
/// Represents an operation for editing user account options.
/// </summary>
public class EditUserAdvancedParametersOperation : DirectoryOperation
{
    private UserAdvancedParametersModel userAdvancedParameters;

    /// <summary>
    /// Initializes a new instance of the EditUserAdvancedParametersOperation class using the
    /// supplied user account.
    /// </summary>
    /// <param name="admUser">User object.</param>
    /// <param name="userAdvancedParameters">Selected user advanced parameters.</param>
    public EditUserAdvancedParametersOperation(IAdmUserWrapper admUser, UserAdvancedParametersModel userAdvancedParameters)
        : base(admUser)
    {
        if (userAdvancedParameters == null)
        {
            throw new ArgumentNullException("userAdvancedParameters");
        }

        this.userAdvancedParameters = userAdvancedParameters;
    }

    /// <summary>
    /// Executes the operation.
    /// </summary>
    /// <returns>An operation result object.</returns>
    public override Task<OperationResult> ExecuteAsync()
    {
        // The constructor accepts only an IAdmUserWrapper, so this cast holds.
        var admUser = (IAdmUserWrapper)this.DirectoryObject;

        // The result comes straight from the user wrapper; this operation adds no checks of its
        // own.
        return admUser.SetUserAdvancedParametersAsync(this.userAdvancedParameters);
    }
}
}
