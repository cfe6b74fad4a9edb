namespace Daldalio.Adaxes.Web.App.Directory.Operations
{
using System;
using Common.AccessControl;
using Common.Directory;
using Common.Directory.Operations;

/// <summary>
/// Represents a base class for all Password operations.
/// </summary>
public abstract class PasswordBaseOperation : DirectoryOperation
{
    private IUserPrincipal authUserPrincipal;

    /// <summary>
    /// Initializes a new instance of the <see cref="PasswordBaseOperation"/> class
    /// using the supplied directory object.
    /// </summary>
    /// <param name="directoryObject">Directory object.</param>
    /// <param name="authUserPrincipal">It can be used to check personal rights of a user.</param>
    protected PasswordBaseOperation(IAdmTopWrapper directoryObject, IUserPrincipal authUserPrincipal) 
        : base(directoryObject)
    {
        if (authUserPrincipal == null)
        {
            throw new ArgumentNullException("authUserPrincipal");
        }

        this.authUserPrincipal = authUserPrincipal;
    }

    /// <summary>
    /// Check does the AD object correspond to the Authorized user.
    /// </summary>
    /// <returns>True if current user describes AD object, otherwise false.</returns>
    private bool IsDirectoryObjectAuthUser()
    {
        // Without the object GUID of the signed-in account, no match is possible.
        var userObjectGUID = ((AccountInfo)this.authUserPrincipal.AccountInfo).ObjectGuid;

        if (userObjectGUID == null)
        {
            return false;
        }

        try
        {
            var objectGUIDs = (object[])this.DirectoryObject.GetPropertyValues("objectGuid", false);

            if (objectGUIDs == null)
            {
                return false;
            }

            foreach (var objectGUID in objectGUIDs)
            {
                // Each value is expected to be the raw 16-byte form of a GUID; a malformed value
                // throws and is reported as no match.
                var curObjectGUID = new Guid((byte[])objectGUID);
                if (userObjectGUID.Value.Equals(curObjectGUID))
                {
                    return true;
                }
            }

            return false;
        }
        catch (Exception)
        {
            // Any read or conversion failure counts as a different user.
            return false;
        }
    }
}
}
