/*
 * Holds a password reset for one directory object: an explicit password, a password template
 * string, reset options and whether to unlock the account. All of these are fixed at construction
 * and read-only.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.Directory.Api;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
  public class ResetPasswordRequest
    : DirectoryObjectRequestBase
  {
    private readonly SecuritySensitiveData password;
    private readonly string passwordTemplate;
    private readonly ResetPasswordOptions options;
    private readonly bool unlockAccount;

    public ResetPasswordRequest(DirectoryObjectKey directoryObject,
      SecuritySensitiveData password, string passwordTemplate,
      ResetPasswordOptions options, bool unlockAccount)
      : base(directoryObject)
    {
      this.password = password;
      this.passwordTemplate = passwordTemplate;
      // A null options argument is replaced by a default ResetPasswordOptions, so Options is never
      // null and callers need not check it.
      this.options = options ?? new ResetPasswordOptions();
      this.unlockAccount = unlockAccount;
    }

    public SecuritySensitiveData Password
    {
      get { return this.password; }
    }
    public string PasswordTemplate
    {
      get { return this.passwordTemplate; }
    }
    public ResetPasswordOptions Options
    {
      get { return this.options; }
    }
    public bool UnlockAccount
    {
      get { return this.unlockAccount; }
    }
  }
}
