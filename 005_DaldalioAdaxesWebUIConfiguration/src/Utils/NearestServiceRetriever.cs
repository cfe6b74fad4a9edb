/*
 * Finds the nearest service once and keeps it, together with its schema, in static fields for the
 * rest of the process. GetServiceSchema and GetService share this cache. AcquireService sets the
 * default configuration set when none is set and asks the namespace for the nearest service. On
 * failure it hands the exception to the caller's handler, or logs a warning, and yields null.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.AppConfig;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    internal static class NearestServiceRetriever
    {
        private static IAdmService service;

        /// <summary>
        /// This flag is set after the first attempt even when that attempt fails, so a null result
        /// is cached too; later calls, whatever configurationSetId they pass, do not retry.
        /// </summary>
        private static bool serviceAcquired;

        public static IAdmServiceSchema GetServiceSchema(string configurationSetId, Action<Exception> exceptionHandler)
        {
            var service = GetService(configurationSetId, exceptionHandler);
            if (service == null)
            {
                // GetServiceSchema returns null when no service could be obtained.
                return null;
            }

            return service.Schema;
        }

        internal static IAdmService GetService(string configurationSetId, Action<Exception> exceptionHandler)
        {
            if (service != null || serviceAcquired)
            {
                return service;
            }

            service = AcquireService(configurationSetId, exceptionHandler);
            serviceAcquired = true;

            return service;
        }

        private static IAdmService AcquireService(string configurationSetId, Action<Exception> exceptionHandler)
        {
            using (var waitCursor = new WaitCursor())
            {
                // The configuration set is written only when the namespace has none; an empty id,
                // or the text of Guid.Empty compared ignoring case, counts as unset and is
                // replaced by the id from the application configuration.
                if (string.IsNullOrEmpty(AdmObjectFactory.AdaxesNamespace.DefaultConfigurationSet))
                {
                    string emptyGuid = Guid.Empty.ToString(string.Empty, CultureInfo.InvariantCulture);
                    if (string.IsNullOrEmpty(configurationSetId) ||
                        emptyGuid.Equals(configurationSetId, StringComparison.OrdinalIgnoreCase))
                    {
                        configurationSetId = AppConfigSection.SafeGetConfigurationSetId();
                    }

                    AdmObjectFactory.AdaxesNamespace.DefaultConfigurationSet = configurationSetId;
                }

                try
                {
                    service = AdmObjectFactory.AdaxesNamespace.GetNearestService(null, null, null);
                    return service;
                }
                catch (Exception e)
                {
                    // With a handler, only the handler learns of the failure; without one, a
                    // warning with the error text goes to ConfiguratorLogger. Either way, null is
                    // returned and cached by GetService.
                    if (exceptionHandler != null)
                    {
                    	exceptionHandler(e);
                        return null;
                    }

                    string errorString = string.Format(
                       CultureInfo.CurrentCulture,
                       Strings.ErrorServiceUnavailable,
                       e.Message);

                    ConfiguratorLogger.Log(MessageType.Warning, errorString);
                    return null;
                }
            }
        }
    }
}
