/*
 * Builds the exception thrown when an operation is refused, choosing either the REST API wording
 * or the default wording by the application mode read from the web interface configuration
 * section.
 */
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Core.Common.Errors;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public static class ErrorUtils
    {
        public static ActionNotAllowedException CreateActionNotAllowedException(
            string defaultModeMessage = null, string restApiModeMessage = null)
        {
            // A missing section yields null, so the mode falls back to Default.
            WebInterfaceApplicationMode applicationMode = WebInterfaceSection.ReadOnlyInstance?.Mode
                ?? WebInterfaceApplicationMode.Default;

            return new ActionNotAllowedException(
                applicationMode == WebInterfaceApplicationMode.RestApi
                    ? restApiModeMessage ?? Strings.ErrorOperationIsNotAvailableRestApi
                    : defaultModeMessage ?? Strings.ErrorOperationIsNotAvailable);
        }
    }
}
