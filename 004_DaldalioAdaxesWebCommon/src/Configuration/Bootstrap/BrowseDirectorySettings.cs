/*
 * Gathers the directory-browsing options from four configuration sections into one object,
 * rejecting any null section up front. The account and password status section and the navigation
 * section are kept as given. The user image settings are reduced to one flag, and only the object
 * type list is taken from the filter settings.
 */
using System.Collections.ObjectModel;
using System;
using WebGrease.Css.Extensions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;

namespace Daldalio.Adaxes.Web.Common.Configuration.Bootstrap
{
    public class BrowseDirectorySettings
    {
        private readonly AccountPasswordStatusSettingsDto accountPasswordStatusSettings;
        /// <summary>
        /// Taken from UserImagesSettingsDto.DisplayInLists; no other user image setting is kept.
        /// </summary>
        private readonly bool displayPhotoInGrid;

        private readonly ReadOnlyCollection<BrowsingObjectTypeSettingsDto> objectTypes;
        private readonly NavigationSettingsDto navigationSettings;

        public BrowseDirectorySettings(
            AccountPasswordStatusSettingsDto accountPasswordStatusSettings,
            UserImagesSettingsDto userImagesSettings,
            NavigationSettingsDto navigationSettings,
            BrowsingFilterSettingsDto filterOptionsSettings)
        {
            // All four arguments are checked before any field is set, so a failure throws before
            // anything is assigned.
            if (accountPasswordStatusSettings == null)
            {
                throw new ArgumentNullException("accountPasswordStatusSettings");
            }

            if (userImagesSettings == null)
            {
                throw new ArgumentNullException("userImagesSettings");
            }

            if (navigationSettings == null)
            {
                throw new ArgumentNullException("navigationSettings");
            }

            if (filterOptionsSettings == null)
            {
                throw new ArgumentNullException("filterOptionsSettings");
            }

            this.accountPasswordStatusSettings = accountPasswordStatusSettings;
            this.displayPhotoInGrid = userImagesSettings.DisplayInLists;

            // A null ObjectTypes list stays null rather than becoming an empty collection, so
            // readers of ObjectTypes must allow for null.
            this.objectTypes = filterOptionsSettings.ObjectTypes?.ToSafeReadOnlyCollection();
            this.navigationSettings = navigationSettings;
        }

        public AccountPasswordStatusSettingsDto AccountPasswordStatusSettings { get => accountPasswordStatusSettings; }
        public bool DisplayPhotoInGrid { get => displayPhotoInGrid; }

        public ReadOnlyCollection<BrowsingObjectTypeSettingsDto> ObjectTypes { get => objectTypes; }
        public NavigationSettingsDto NavigationSettings { get => navigationSettings; }
    }
}
