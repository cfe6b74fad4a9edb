using System;
using System.Configuration;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Configuration {
    /// <summary>
    /// Exposes methods for transformation config settings into real values,
    /// such as retrieving resource strings for resource keys specified in config section.
    /// </summary>
    public static class ConfigurationHelper {

        /// <summary>
        /// Logs the given warning and, optionally, its inner exception.
        /// </summary>
        public static void LogReadingConfigWarning(string warning, Exception innerException) {
            string configWarning = ExceptionHelper.FormatMessage(Strings.ConfigReadingWarningTemplate, warning);
            // The formatted warning is adjusted before it is wrapped, so the logged message
            // differs from the raw template output.
            configWarning = FormattedMessageUtils.EnsureAccuracy(configWarning);

            Exception configException;
            if (innerException == null) {
                configException = new ConfigurationErrorsException(configWarning);
            } else {
                configException = new ConfigurationErrorsException(configWarning, innerException);
            }

            // Warnings are logged at the Error level, wrapped in a configuration exception.
            Logger.Log(MessageType.Error, configException);
        }

        /// <summary>
        /// Retrieves the actual value of referenced resource string.
        /// </summary>
        /// <param name="configElement">The configuration element which contains a reference
        /// to a resource string (by its unique identifier).</param>
        /// <returns>
        /// If <paramref name="configElement" /> is <see langword="null" />, returns an empty string;
        /// otherwise, if <see cref="ResourceStringElement.String"/> is set returns it,
        /// otherwise - gets the global resource string identified by the value of
        /// <see cref="ResourceStringElement.ResourceKey"/> property.
        /// </returns>
        public static string GetResourceString(ResourceStringElement configElement) {
            if (configElement == null) {
                return String.Empty;
            }

            // A literal string takes precedence over a resource key when both are set.
            if (!String.IsNullOrEmpty(configElement.String)) {
                return configElement.String;
            }

            if (!String.IsNullOrEmpty(configElement.ResourceKey)) {
                return GlobalResourceRetriever.Instance.GetResource(configElement.ResourceKey);
            }

            // An element that has neither a string nor a key yields an empty string instead of an
            // error.
            return String.Empty;
        }

        /// <summary>
        /// Gets a value indicating whether the operation is disabled via config settings.
        /// </summary>
        /// <param name="operationName">Name of the operation (should be an interface name in Active Directory,
        /// special name such as "copy", "move" or name of additional operation in configuration).</param>
        /// <param name="configSection">Web interface config section.</param>
        /// <returns>
        /// False if the specified operation is explicitly enabled via config settings; otherwise, true.
        /// </returns>
        /// <exception cref="ArgumentNullException">If <paramref name="configSection"/> is null.</exception>
        public static bool IsOperationDisabled(string operationName, WebInterfaceSection configSection) {
            if (configSection == null) {
                throw new ArgumentNullException("configSection");
            }

            // context menu items
            foreach (DirectoryGridViewOperationElement dgvOp in configSection.DirectoryGridView.Operations) {
                // Grid operations match case-insensitively, while the Operations-tab lists below
                // match case-sensitively.
                if (StringComparer.OrdinalIgnoreCase.Equals(dgvOp.OperationName, operationName)) {
                    if (!dgvOp.Visible) {
                        // A hidden grid item does not disable the operation by itself; the search
                        // continues in the Operations-tab lists.
                        break;
                    }

                    // no need to check anything else
                    return false;
                }
            }

            // manage AD page - Operations tab
            
            // additional operations
            foreach (ManageDirectory.DirectoryObjectAdditionalOperationElement op in configSection.ManageActiveDirectorySettings.Operations.AdditionalOperations) {
                if (StringComparer.Ordinal.Equals(op.Name, operationName)) {
                    // An unset Enabled value counts as enabled; only an explicit false moves on to
                    // the next list.
                    if (op.Enabled != null && !op.Enabled.Value) {
                        break;
                    }

                    return false;
                }
            }

            // standard operations
            foreach (ManageDirectory.DirectoryObjectOperationElement op in configSection.ManageActiveDirectorySettings.Operations.StandardOperations) {
                if (StringComparer.Ordinal.Equals(op.Name, operationName)) {
                    if (op.Enabled != null && !op.Enabled.Value) {
                        break;
                    }

                    return false;
                }
            }

            // Anything not named in any of the three lists is treated as disabled, including a
            // null operation name.
            return true;
        }

    }
}
