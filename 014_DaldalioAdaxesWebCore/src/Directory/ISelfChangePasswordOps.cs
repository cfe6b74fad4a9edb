/*
 * Changes a user's own password from the self-service parameters and the username details; it
 * returns nothing.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public interface ISelfChangePasswordOps
    {
        void ChangeUserPassword(SelfChangePasswordParameters parameters, UsernameParameters usernameParameters);
    }
}
