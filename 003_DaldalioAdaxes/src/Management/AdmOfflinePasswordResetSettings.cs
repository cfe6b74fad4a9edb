using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Management
{
    /// <summary>
    /// Holds the texts shown in the offline password reset dialogs.
    /// </summary>
    [Serializable]
    public class AdmOfflinePasswordResetSettings : IAdmOfflinePasswordResetSettings
    {
        /// <summary>
        /// Each key names one dialog text; the same string is the dictionary key, the name looked
        /// up by Load and, after the prefix, the name written by Save.
        /// </summary>
        internal const string IntroDialogTitleKey = "IntroDialogTitle";
        internal const string IntroDialogErrorKey = "IntroDialogError";
        internal const string IntroDialogText1Key = "IntroDialogText1";
        internal const string IntroDialogText2Key = "IntroDialogText2";
        internal const string IntroDialogResetOfflineButtonTextKey = "IntroDialogResetOfflineButtonText";
        internal const string IntroDialogRetryButtonTextKey = "IntroDialogRetryButtonText";
        internal const string IntroDialogCancelButtonTextKey = "IntroDialogCancelButtonText";
        internal const string StepsDialogTitleKey = "StepsDialogTitle";
        internal const string StepsDialogHeaderTextKey = "StepsDialogHeaderText";
        internal const string StepsDialogStep1TextKey = "StepsDialogStep1Text";
        internal const string StepsDialogStep2TextKey = "StepsDialogStep2Text";
        internal const string StepsDialogStep3TextKey = "StepsDialogStep3Text";
        internal const string StepsDialogStep4TextKey = "StepsDialogStep4Text";
        internal const string StepsDialogResponseKeyLabelKey = "StepsDialogResponseKeyLabel";
        internal const string StepsDialogNewPasswordLabelKey = "StepsDialogNewPasswordLabel";
        internal const string StepsDialogCancelButtonTextKey = "StepsDialogCancelButtonText";
        internal const string StepsDialogResetPasswordButtonTextKey = "StepsDialogResetPasswordButtonText";
        /// <summary>
        /// HRESULT raised when a requested text was never set or loaded; callers on the COM side
        /// see it as a missing property.
        /// </summary>
        private const int PropertyNotFoundError = unchecked((int)0x8000500D);
        /// <summary>
        /// Load reads only the names listed here, so a new text key must be added to this array too
        /// or it will never be loaded.
        /// </summary>
        private static readonly string[] allKeys =
        {
            IntroDialogTitleKey,
            IntroDialogErrorKey,
            IntroDialogText1Key,
            IntroDialogText2Key,
            IntroDialogResetOfflineButtonTextKey,
            IntroDialogRetryButtonTextKey,
            IntroDialogCancelButtonTextKey,

            StepsDialogTitleKey,
            StepsDialogHeaderTextKey,
            StepsDialogStep1TextKey,
            StepsDialogStep2TextKey,
            StepsDialogStep3TextKey,
            StepsDialogStep4TextKey,
            StepsDialogResponseKeyLabelKey,
            StepsDialogNewPasswordLabelKey,
            StepsDialogResetPasswordButtonTextKey,
            StepsDialogCancelButtonTextKey
        };

        /// <summary>
        /// Keys compare without regard to case, so a container key in different casing still
        /// overwrites the same entry.
        /// </summary>
        private Dictionary<string, string> values =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets or sets the title of the Intro dialog.
        /// </summary>
        public string IntroDialogTitle
        {
            // Throws rather than returning null or an empty string when the text has never been
            // set or loaded.
            get { return GetPropertyValue(IntroDialogTitleKey); }
            // Assigning null stores null; the getter then returns null instead of throwing,
            // because the key exists.
            set { values[IntroDialogTitleKey] = value; }
        }

        /// <summary>
        /// Gets or sets the error text in the Intro dialog.
        /// </summary>
        public string IntroDialogError
        {
            get { return GetPropertyValue(IntroDialogErrorKey); }
            set { values[IntroDialogErrorKey] = value; }
        }

        /// <summary>
        /// Gets or sets the first Intro dialog paragraph text.
        /// </summary>
        public string IntroDialogText1
        {
            get { return GetPropertyValue(IntroDialogText1Key); }
            set { values[IntroDialogText1Key] = value; }
        }

        /// <summary>
        /// Gets or sets the second Intro dialog paragraph text.
        /// </summary>
        public string IntroDialogText2
        {
            get { return GetPropertyValue(IntroDialogText2Key); }
            set { values[IntroDialogText2Key] = value; }
        }

        /// <summary>
        /// Gets or sets the 'Reset Offline' button text in the Intro dialog.
        /// </summary>
        public string IntroDialogResetOfflineButtonText
        {
            get { return GetPropertyValue(IntroDialogResetOfflineButtonTextKey); }
            set { values[IntroDialogResetOfflineButtonTextKey] = value; }
        }

        /// <summary>
        /// Gets or sets the 'Retry' reset link button text in Intro dialog.
        /// </summary>
        public string IntroDialogRetryButtonText
        {
            get { return GetPropertyValue(IntroDialogRetryButtonTextKey); }
            set { values[IntroDialogRetryButtonTextKey] = value; }
        }

        /// <summary>
        /// Gets or sets the cancel button text in the Intro dialog.
        /// </summary>
        public string IntroDialogCancelButtonText
        {
            get { return GetPropertyValue(IntroDialogCancelButtonTextKey); }
            set { values[IntroDialogCancelButtonTextKey] = value; }
        }

        /// <summary>
        /// Gets or sets the Steps dialog title
        /// </summary>
        public string StepsDialogTitle
        {
            get { return GetPropertyValue(StepsDialogTitleKey); }
            set { values[StepsDialogTitleKey] = value; }
        }

        /// <summary>
        /// Gets or sets the Steps dialog header text
        /// </summary>
        public string StepsDialogHeaderText
        {
            get { return GetPropertyValue(StepsDialogHeaderTextKey); }
            set { values[StepsDialogHeaderTextKey] = value; }
        }

        /// <summary>
        /// Gets or sets the first Steps dialog step text
        /// </summary>
        public string StepsDialogStep1Text
        {
            get { return GetPropertyValue(StepsDialogStep1TextKey); }
            set { values[StepsDialogStep1TextKey] = value; }
        }

        /// <summary>
        /// Gets or sets the second Steps dialog step text
        /// </summary>
        public string StepsDialogStep2Text
        {
            get { return GetPropertyValue(StepsDialogStep2TextKey); }
            set { values[StepsDialogStep2TextKey] = value; }
        }

        /// <summary>
        /// Gets or sets the third Steps dialog step text
        /// </summary>
        public string StepsDialogStep3Text
        {
            get { return GetPropertyValue(StepsDialogStep3TextKey); }
            set { values[StepsDialogStep3TextKey] = value; }
        }

        /// <summary>
        /// Gets or sets the fourth Steps dialog step text
        /// </summary>
        public string StepsDialogStep4Text
        {
            get { return GetPropertyValue(StepsDialogStep4TextKey); }
            set { values[StepsDialogStep4TextKey] = value; }
        }

        /// <summary>
        /// Gets or sets the Steps dialog response key label
        /// </summary>
        public string StepsDialogResponseKeyLabel
        {
            get { return GetPropertyValue(StepsDialogResponseKeyLabelKey); }
            set { values[StepsDialogResponseKeyLabelKey] = value; }
        }

        /// <summary>
        /// Gets or sets the Steps dialog new password label
        /// </summary>
        public string StepsDialogNewPasswordLabel
        {
            get { return GetPropertyValue(StepsDialogNewPasswordLabelKey); }
            set { values[StepsDialogNewPasswordLabelKey] = value; }
        }

        /// <summary>
        /// Gets or sets the Steps dialog reset password button text
        /// </summary>
        public string StepsDialogResetPasswordButtonText
        {
            get { return GetPropertyValue(StepsDialogResetPasswordButtonTextKey); }
            set { values[StepsDialogResetPasswordButtonTextKey] = value; }
        }

        /// <summary>
        /// Gets or sets the Steps dialog cancel button text
        /// </summary>
        public string StepsDialogCancelButtonText
        {
            get { return GetPropertyValue(StepsDialogCancelButtonTextKey); }
            set { values[StepsDialogCancelButtonTextKey] = value; }
        }

        /// <summary>
        /// Obsolete. Always returns -1; assigned values are ignored.
        /// </summary>
        [Obsolete("This property is obsolete and is no longer supported.", false)]
        public int AccentColor
        {
            get { return -1; }
            set { }
        }

        /// <summary>
        /// Writes only the texts that were set or loaded; unset texts add no entry to the
        /// container. An existing entry with the same key is overwritten.
        /// </summary>
        internal void Save(IDictionary<string, string> container, string prefix)
        {
            foreach (var kvp in values)
            {
                // With a null or empty prefix the bare key is used, e.g. prefix "Pss." gives
                // "Pss.IntroDialogTitle".
                string key = string.IsNullOrEmpty(prefix) ? kvp.Key : (prefix + kvp.Key);
                container[key] = kvp.Value;
            }
        }

        /// <summary>
        /// Reads the bare key names with no prefix. Keys missing from the container leave the
        /// current value untouched, so a partial container merges into what is already held.
        /// </summary>
        internal void Load(IDictionary<string, string> container)
        {
            foreach (string key in allKeys)
            {
                if (container.ContainsKey(key))
                {
                    values[key] = container[key];
                }
            }
        }

        /// <summary>
        /// Tells a key that was never set (throws) apart from one set to null (returns null).
        /// </summary>
        private string GetPropertyValue(string key)
        {
            string propValue;
            if (!values.TryGetValue(key, out propValue))
            {
                throw new Adaxes.Adsi.ComExceptionBuilder(PropertyNotFoundError, null)
                    .CreateException();
            }
            return propValue;
        }
    }
}
