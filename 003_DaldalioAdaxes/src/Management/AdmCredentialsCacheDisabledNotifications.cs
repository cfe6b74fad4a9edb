/*
 * Holds notification settings as strings in a case-insensitive dictionary and exposes them as
 * typed properties. Load copies the five known keys from a caller's dictionary. Save writes
 * entries back under an optional prefix. A getter throws a COM exception when its key was never
 * loaded or set, so Load or a setter must run before a property is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management
{
    [Serializable]
    public class AdmCredentialsCacheDisabledNotifications : IAdmCredentialsCacheDisabledNotifications
    {
        public bool Enabled
        {
            // Only the exact stored string "1" reads as true; "0", "true" or any other text reads
            // as false.
            get { return GetPropertyValue(EnabledKey) == "1"; }
            set { values[EnabledKey] = value ? "1" : "0"; }
        }

        public string NotificationTitle
        {
            get { return GetPropertyValue(NotificationTitleKey); }
            set { values[NotificationTitleKey] = value; }
        }

        public string NotificationText
        {
            get { return GetPropertyValue(NotificationTextKey); }
            set { values[NotificationTextKey] = value; }
        }

        public int NotificationIntervalMins
        {
            // Parsing uses the invariant culture, so a stored non-numeric or out-of-range value
            // throws FormatException or OverflowException.
            get { return int.Parse(GetPropertyValue(NotificationIntervalMinsKey), CultureInfo.InvariantCulture); }
            set
            {
                values[NotificationIntervalMinsKey] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        #region Non-persistant option

        public string NotificationMenuDoNotShow
        {
            get { return GetPropertyValue(NotificationMenuDoNotShowKey); }
            set { values[NotificationMenuDoNotShowKey] = value; }
        }
        #endregion

        /// <summary>
        /// When forseSaveAll is false, nothing is written unless Enabled has been loaded or set. If
        /// Enabled is off, only the Enabled entry is written and the other keys in the container
        /// are left as they were. Example: with prefix "N." and Enabled stored as "0", only
        /// "N.Enabled" = "0" is written.
        /// </summary>
        internal void Save(IDictionary<string, string> container, string prefix, bool forseSaveAll)
        {
            ICollection<string> keys;
            if (forseSaveAll)
            {
                keys = values.Keys;
            }
            else
            {
                if (!values.ContainsKey(EnabledKey))
                {
                    return;
                }
                if (Enabled)
                {
                    keys = values.Keys;
                }
                else
                {
                    keys = new[] { EnabledKey };
                }
            }
            foreach(var key in keys)
            {
                // A null or empty prefix keeps the key as is; otherwise the prefix is joined
                // directly, with no separator added.
                var district = string.IsNullOrEmpty(prefix) ? key : prefix + key;
                container[district] = values[key];
            }
        }

        internal void Load(IDictionary<string, string> container)
        {
            // Keys are looked up without any prefix, so entries that Save wrote under a non-empty
            // prefix are not found here. Stored values whose keys are absent from the container
            // are kept.
            var availableKeys = new[]{ EnabledKey, NotificationTitleKey, NotificationTextKey,
                NotificationIntervalMinsKey, NotificationMenuDoNotShowKey };
            foreach(var key in availableKeys)
            {
                if (container.ContainsKey(key))
                {
                    values[key] = container[key];
                }
            }
        }

        /// <summary>
        /// Throws instead of returning a default, so an unset property can be told apart from an
        /// empty one.
        /// </summary>
        private string GetPropertyValue(string key)
        {
            string result;
            if (!values.TryGetValue(key, out result))
            {
                throw new Adsi.ComExceptionBuilder(PropertyNotFoundErrorCode, null).CreateException();
            }
            return result;
        }

        const string EnabledKey = "Enabled";
        const string NotificationTitleKey = "NotificationTitle";
        const string NotificationTextKey = "NotificationText";
        const string NotificationIntervalMinsKey = "NotificationIntervalMins";
        const string NotificationMenuDoNotShowKey = "NotificationMenuDoNotShow";

        private const int PropertyNotFoundErrorCode = unchecked((int)0x8000500D);

        /// <summary>
        /// Case-insensitive keys make "enabled" and "Enabled" the same entry.
        /// </summary>
        private Dictionary<string, string> values = new(StringComparer.OrdinalIgnoreCase);
    }
}
