/*
 * Holds editable move-mailbox parameters (mode, target and archive databases, bad and large item
 * limits, each with a hide-from-UI flag) and syncs them with a MoveMailboxParametersElement. Load
 * copies element values in, Save writes them back, IsModified compares, CopyTo clones into another
 * instance and ResetToDefault sets fixed defaults. The two item limits are integers in the element
 * but strings here. Load formats them with the invariant culture, IsModified compares a normalised
 * string against that format, and Save parses them leniently through GetInt32.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Web.Configuration.Home.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.Helpers;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Configuration.Home;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.MoveMailbox
{
    internal class ParametersSettings : WebInterfaceSettingsImpl,
        ISpecialParametersSettings
    {
        /// <summary>
        /// Formatting with the invariant culture gives the same text whatever the current culture
        /// is, which the string comparisons in IsModified depend on.
        /// </summary>
        private static readonly CultureInfo ic = CultureInfo.InvariantCulture;

        public ParametersSettings(string configurationType)
            : base(configurationType)
        {
        }

        MoveMailboxParametersElement configurationObject;
        public override object ConfigurationObject
        {
            get { return configurationObject; }
            set
            {

                // Any other type, or null, leaves the field null and goes to the cast-failure
                // helper, followed by an InvalidOperationException if the helper returns.
                configurationObject = value as MoveMailboxParametersElement;
                if (configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(MoveMailboxParametersElement));
                    throw new System.InvalidOperationException();
                }
            }
        }

        public override bool IsModified()
        {
            // A missing element counts as modified.
            if (configurationObject == null)
            {
                return true;
            }
            MoveMailboxParametersElement configObj = configurationObject;

            if (Mode != configObj.Mode.Value)
            {
                return true;
            }

            if (ModeHideFromUI != configObj.Mode.HideFromUI)
            {
                return true;
            }

            if (TargetDbId != configObj.TargetDB.Id)
            {
                return true;
            }

            if (TargetDbSelectOption != configObj.TargetDB.SelectOption)
            {
                return true;
            }

            if (TargetDbHideFromUI != configObj.TargetDB.HideFromUI)
            {
                return true;
            }

            if (ArchiveDbId != configObj.ArchiveDB.Id)
            {
                return true;
            }

            if (ArchiveDbSelectOption != configObj.ArchiveDB.SelectOption)
            {
                return true;
            }

            if (ArchiveDbHideFromUI != configObj.ArchiveDB.HideFromUI)
            {
                return true;
            }

            // The limit is normalised before comparing: null becomes "0", leading zeros and spaces
            // are stripped, and an empty result becomes "0". So "007" matches a stored 7 and "000"
            // matches 0. Trailing spaces are not removed, so "7 " differs from 7 and reports a
            // change.
            string value = (BadItemLimit ?? "0");
            value = value.TrimStart(new char[] { '0', ' ' });
            if (string.IsNullOrEmpty(value))
            {
                value = "0";
            }
            if (value != configObj.BadItemLimit.Value.ToString(ic))
            {
                return true;
            }

            if (BadItemLimitHideFromUI != configObj.BadItemLimit.HideFromUI)
            {
                return true;
            }

            // The large item limit goes through the same normalisation as the bad item limit
            // above.
            value = LargeItemLimit ?? "0";
            value = value.TrimStart(new char[] { '0', ' ' });
            if (string.IsNullOrEmpty(value))
            {
                value = "0";
            }
            if (value != configObj.LargeItemLimit.Value.ToString(ic))
            {
                return true;
            }

            if (LargeItemLimitHideFromUI != configObj.LargeItemLimit.HideFromUI)
            {
                return true;
            }

            return false;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);
            MoveMailboxParametersElement configObj = configurationObject;

            Mode = configObj.Mode.Value;
            ModeHideFromUI = configObj.Mode.HideFromUI;
            TargetDbId = configObj.TargetDB.Id;
            TargetDbSelectOption = configObj.TargetDB.SelectOption;
            TargetDbHideFromUI = configObj.TargetDB.HideFromUI;
            ArchiveDbId = configObj.ArchiveDB.Id;
            ArchiveDbSelectOption = configObj.ArchiveDB.SelectOption;
            ArchiveDbHideFromUI = configObj.ArchiveDB.HideFromUI;
            // Limits become invariant-culture strings, so 25 becomes "25" for editing as text.
            BadItemLimit = configObj.BadItemLimit.Value.ToString(ic);
            BadItemLimitHideFromUI = configObj.BadItemLimit.HideFromUI;
            LargeItemLimit = configObj.LargeItemLimit.Value.ToString(ic);
            LargeItemLimitHideFromUI = configObj.LargeItemLimit.HideFromUI;
        }

        public override void Save()
        {
            // When no element is set, a new one is created through the virtual property, so an
            // overriding setter in a subclass receives it.
            if (ConfigurationObject == null)
            {
                ConfigurationObject = new MoveMailboxParametersElement();
            }

            MoveMailboxParametersElement configObj =
                configurationObject;

            configObj.Mode.Value = Mode;
            configObj.Mode.HideFromUI = ModeHideFromUI;

            configObj.TargetDB.Id = TargetDbId;
            configObj.TargetDB.SelectOption = TargetDbSelectOption;
            configObj.TargetDB.HideFromUI = TargetDbHideFromUI;

            configObj.ArchiveDB.Id = ArchiveDbId;
            configObj.ArchiveDB.SelectOption = ArchiveDbSelectOption;
            configObj.ArchiveDB.HideFromUI = ArchiveDbHideFromUI;

            // GetInt32 never rejects input, so text that does not fully parse is still stored as
            // some number; the helper below shows how.
            configObj.BadItemLimit.Value = GetInt32(BadItemLimit);
            configObj.BadItemLimit.HideFromUI = BadItemLimitHideFromUI;

            configObj.LargeItemLimit.Value = GetInt32(LargeItemLimit);
            configObj.LargeItemLimit.HideFromUI = LargeItemLimitHideFromUI;
        }

        public override void CopyTo(object copy)
        {
            // A copy of another type throws InvalidCastException, and the element reference is not
            // copied.
            ParametersSettings settings = (ParametersSettings)copy;

            settings.Mode = Mode;
            settings.ModeHideFromUI = ModeHideFromUI;

            settings.TargetDbId = TargetDbId;
            settings.TargetDbSelectOption = TargetDbSelectOption;
            settings.TargetDbHideFromUI = TargetDbHideFromUI;

            settings.ArchiveDbId = ArchiveDbId;
            settings.ArchiveDbSelectOption = ArchiveDbSelectOption;
            settings.ArchiveDbHideFromUI = ArchiveDbHideFromUI;

            settings.BadItemLimit = BadItemLimit;
            settings.BadItemLimitHideFromUI = BadItemLimitHideFromUI;

            settings.LargeItemLimit = LargeItemLimit;
            settings.LargeItemLimitHideFromUI = LargeItemLimitHideFromUI;
        }

        public override void ResetToDefault()
        {
            // A default element is kept if one is already set, so a subclass can assign a derived
            // default before calling here.
            if (DefaultConfigurationObject == null)
            {
                DefaultConfigurationObject = new MoveMailboxParametersElement();
            }

            base.ResetToDefault();

            Mode = MoveMailboxMode.PrimaryAndArchive;
            ModeHideFromUI = false;

            TargetDbId = string.Empty;
            TargetDbSelectOption = StorageSelectOption.Auto;
            TargetDbHideFromUI = false;

            ArchiveDbId = string.Empty;
            ArchiveDbSelectOption = StorageSelectOption.Auto;
            ArchiveDbHideFromUI = false;

            // Both limits default to "0", which normalises and parses to 0.
            BadItemLimit = "0";
            BadItemLimitHideFromUI = false;

            LargeItemLimit = "0";
            LargeItemLimitHideFromUI = false;
        }

        public MoveMailboxMode Mode { get; set; }

        public bool ModeHideFromUI { get; set; }

        public string TargetDbId { get; set; }

        public StorageSelectOption TargetDbSelectOption { get; set; }

        public bool TargetDbHideFromUI { get; set; }

        public string ArchiveDbId { get; set; }

        public StorageSelectOption ArchiveDbSelectOption { get; set; }

        public bool ArchiveDbHideFromUI { get; set; }

        public string BadItemLimit { get; set; }

        public bool BadItemLimitHideFromUI { get; set; }

        public string LargeItemLimit { get; set; }

        public bool LargeItemLimitHideFromUI { get; set; }

        // Helper method
        private static int GetInt32(string value)
        {
            // Null or empty text gives 0.
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }

            int result;
            // Parses with NumberStyles.Any and the invariant culture. On failure it drops the last
            // character and tries again. So "12a" becomes "12" and returns 12, "abc" shrinks to ""
            // and returns 0, and "9999999999", too large for int, is cut to "999999999". Recursion
            // depth equals the number of characters removed.
            if (!int.TryParse(value, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out result))
            {
                result = GetInt32(value.Substring(0, value.Length - 1));
            }
            return result;
        }
    }
}
