using System.Security.Permissions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes
{
    /// <summary>
    /// Represents a class that is used in order to observe an Adaxes service state.
    /// </summary>
    public static class ServiceStatusObservable
    {
        private static readonly object syncRoot = new object();

        private static ADM_SERVICE_STATUS_ENUM serviceStatus;
        private static string customError;

        /// <summary>
        /// Gets the current Adaxes service status.
        /// </summary>
        /// <returns>
        /// Current Adaxes service status.
        /// </returns>
        public static ADM_SERVICE_STATUS_ENUM GetServiceStatus()
        {
            // Read without the lock; use the overload with customErr to get the status and error
            // as one consistent pair.
            return serviceStatus;
        }

        /// <summary>
        /// Gets the current Adaxes service status and custom error.
        /// </summary>
        /// <param name="customErr">The custom error, set by service. Can be set only when service status is ADM_SERVICE_STATUS_ENUM.ADM_STATE_ERROR</param>
        /// <returns>
        /// Current Adaxes service status.
        /// </returns>
        public static ADM_SERVICE_STATUS_ENUM GetServiceStatus(out string customErr)
        {
            lock (syncRoot)
            {
                customErr = customError;
                return serviceStatus;
            }
        }

        #region Internal set methods

        internal static ADM_SERVICE_STATUS_ENUM SetServiceStatus(ADM_SERVICE_STATUS_ENUM newStatus)
        {
            return SetServiceStatus(newStatus, null);
        }

        /// <summary>
        /// Returns the previous status; customErr is always overwritten, so passing null clears any
        /// earlier error.
        /// </summary>
        internal static ADM_SERVICE_STATUS_ENUM SetServiceStatus(ADM_SERVICE_STATUS_ENUM newStatus, string customErr)
        {
            lock (syncRoot)
            {
                var oldStatus = serviceStatus;
                serviceStatus = newStatus;
                customError = customErr;
                return oldStatus;
            }
        }

        internal static bool SetServiceStatusIfEqual(ADM_SERVICE_STATUS_ENUM newStatus, ADM_SERVICE_STATUS_ENUM statusToCompare)
        {
            return SetServiceStatusIfEqual(newStatus, null, statusToCompare);
        }

        /// <summary>
        /// Compare-and-set under the lock: it changes the status only when the current one equals
        /// statusToCompare and reports whether it did.
        /// </summary>
        internal static bool SetServiceStatusIfEqual(ADM_SERVICE_STATUS_ENUM newStatus, string customErr, ADM_SERVICE_STATUS_ENUM statusToCompare)
        {
            lock (syncRoot)
            {
                if (serviceStatus == statusToCompare)
                {
                    serviceStatus = newStatus;
                    customError = customErr;
                    return true;
                }
                return false;
            }
        }

        #endregion
    }
}
