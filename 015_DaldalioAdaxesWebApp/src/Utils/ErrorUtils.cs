using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.Common.Errors;

namespace Daldalio.Adaxes.Web.App.Utils
{
    /// <summary>
    /// Builds the error returned when an operation is refused, with its message taken from the
    /// localized resources.
    /// </summary>
    public static class ErrorUtils
    {
        public static ActionNotAllowedException CreateActionNotAllowedException()
        {
            string message = Strings.ErrorOperationIsNotAvailableRestApi;

            return new ActionNotAllowedException(message);
        }
    }
}
