/*
 * Two account-status requests that share IEnableAccountRequest and differ only in NewStatus: false
 * disables the account, true enables it.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public class DisableAccountRequest
        : DirectoryObjectOperationRequest,
        IEnableAccountRequest
    {
        public bool NewStatus => false;
    }

    public class EnableAccountRequest
        : DirectoryObjectOperationRequest,
        IEnableAccountRequest
    {
        public bool NewStatus => true;
    }
}
