/*
 * Holds a password change for one directory object. The base class stores the object key, and the
 * old and new passwords are set once in the constructor and exposed read-only as
 * SecuritySensitiveData.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Directory.Api;
using Daldalio.Adaxes.Web.Core.AccessControl;
using SecuritySensitiveData = Daldalio.Adaxes.Web.Common.AccessControl.SecuritySensitiveData;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
  public class ChangePasswordRequest
    : DirectoryObjectRequestBase
  {
    private readonly SecuritySensitiveData oldPassword;
    private readonly SecuritySensitiveData newPassword;

    public ChangePasswordRequest(DirectoryObjectKey directoryObject,
      SecuritySensitiveData oldPassword, SecuritySensitiveData newPassword)
      : base(directoryObject)
    {
      this.oldPassword = oldPassword;
      this.newPassword = newPassword;
    }

    public SecuritySensitiveData OldPassword
    {
      get { return this.oldPassword; }
    }
    public SecuritySensitiveData NewPassword
    {
      get { return this.newPassword; }
    }
  }
}
