/*
 * Reads and writes the container-selection mode kept for each key in the current authenticated
 * user's UI settings.
 */
#region


#endregion

namespace Daldalio.Adaxes.Web.Common.Controls
{
    internal sealed class SelectDirectoryContainerControlModePersister
    {
        private IHttpContext context;

        public SelectDirectoryContainerControlModePersister(IHttpContext context)
        {
            this.context = context;
        }


        /// <summary>
        /// Returns null when no mode has been stored for the key, so callers can tell "never saved"
        /// from a real mode.
        /// </summary>
        public SelectDirectoryContainerMode? LoadMode(string key)
        {
            AuthenticatedUserInfo currentUserInfo = AuthenticatedUserInfo.GetCurrentUserInfo(context);
            UserUISettings userSettings = currentUserInfo.LoadUserSettings(context);

            SelectDirectoryContainerMode mode;
            if (!userSettings.SelectDirectoryContainerModes.TryGetValue(key, out mode))
                return null;

            return mode;
        }


        /// <summary>
        /// Loads the whole settings object, adds or overwrites the one key, then saves the object
        /// back. A second save for the same key replaces the first.
        /// </summary>
        public void SaveMode(string key, SelectDirectoryContainerMode mode)
        {
            AuthenticatedUserInfo currentUserInfo = AuthenticatedUserInfo.GetCurrentUserInfo(context);
            UserUISettings userSettings = currentUserInfo.LoadUserSettings(context);

            userSettings.SelectDirectoryContainerModes[key] = mode;

            currentUserInfo.SaveUISettings(userSettings, context);
        }
    }
}
