/*
 * Stores a fixed set of named configuration settings as "Name=value" strings in the multi-valued
 * adm-ConfigurationParameter attribute of a configuration object, and returns a built-in default
 * for any setting that has no stored entry. Each supported name has a descriptor holding its
 * default and a converter. The converter turns the stored text into a typed value and back, and
 * also handles the JSON form. Reads parse every stored entry on each call. Writes delete the old
 * entry, append the new one and commit each change, then raise ParametersChanged so that listeners
 * can reload their values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Management
{
    internal static class ConfigurationParameterProvider
    {
        #region Constants

        /// <summary>
        /// Public names of the supported settings. Each one must also be a key in the descriptors
        /// table, or GetDescriptor rejects it with NotSupportedException.
        /// </summary>
        public const string AdsiShowServerInErrorMessagesName = "Adsi.ShowServerInErrorMessages";
        public const string AdsiScriptExecutionTimeout = "Adsi.ScriptExecutionTimeout";
        public const string LoggingSqlQueryTimeout = "Logging.SqlQueryTimeout";
        public const string M365StampExchangePropertiesPeriod = "O365.StampExchangePropertiesPeriod";
        public const string M365UpdateTenantDataPeriod = "O365.UpdateTenantDataPeriod";
        public const string M365IgnoreExchangeServices = "O365.IgnoreExchangeServices";
        public const string M365SuppressDirSyncedPropsUpdateWarnings = "O365.SuppressDirSyncedPropsUpdateWarnings";
        public const string M365GraphApiAppId = "O365.GraphApiAppId";
        public const string M365ExchangeOnlinePSAppId = "O365.ExchangeOnlinePSAppId";
        public const string GroupUpdateMembershipTimeout = "Group.UpdateMembershipCancellationPeriod";
        public const string AdsiPasswordSpellOut = "Adsi.PasswordSpellOut";
        public const string AdsiPasswordGenerationSettings = "Adsi.PasswordGenerationSettings";
        public const string ReportsGenerationTimeout = "Reports.GenerationTimeout";
        public const string ApprovalsPendingRequestsWarningThreshold = "Approvals.PendingRequestsWarningThreshold";
        public const string ApprovalsStampApproversPeriod = "Approvals.StampApproversPeriod";
        public const string M365SyncExternalResourcesCoefficient = "O365.SyncExternalResourcesCoefficient";
        public const string MiscSyncExtendingObjectsPeriod = "Misc.SyncExtendingObjectsPeriod";
        public const string EntraAppSecretExpirationWarningDaysThreshold = "Entra.AppSecretExpirationWarningDaysThreshold";

        /// <summary>
        /// Separates name from value in each stored entry. Only its first occurrence counts, so a
        /// value may itself contain '='.
        /// </summary>
        private const char nameValueSeparator = '=';

        #endregion

        #region Static fields

        /// <summary>
        /// Registry of supported settings, keyed case-insensitively so that
        /// "logging.sqlquerytimeout" and "Logging.SqlQueryTimeout" find the same descriptor. Each
        /// entry pairs a default value with the converter that matches that value's runtime type.
        /// For example, IntParameterConverter casts to int, so an int setting's default must be a
        /// boxed int.
        /// </summary>
        private static readonly Dictionary<string, ConfigurationParameterDescriptor> descriptors = new Dictionary<string, ConfigurationParameterDescriptor>(StringComparer.OrdinalIgnoreCase)
        {
            { AdsiShowServerInErrorMessagesName, new ConfigurationParameterDescriptor(false, new BooleanParameterConverter()) },
            { AdsiScriptExecutionTimeout, new ConfigurationParameterDescriptor(600000, new IntParameterConverter()) },
            { LoggingSqlQueryTimeout, new ConfigurationParameterDescriptor(30, new IntParameterConverter()) },
            { M365StampExchangePropertiesPeriod, new ConfigurationParameterDescriptor(TimeSpan.FromHours(3), new TimespanParameterConverter()) },
            { M365UpdateTenantDataPeriod, new ConfigurationParameterDescriptor(TimeSpan.FromHours(3), new TimespanParameterConverter()) },
            { M365IgnoreExchangeServices, new ConfigurationParameterDescriptor(new[] { "EXCHANGE_S_ARCHIVE", "EXCHANGE_L_STANDARD", "EXCHANGE_S_FOUNDATION", "MIP_S_Exchange", "EXCHANGE_ANALYTICS", "EXCHANGE_S_ARCHIVE_ADDON", "EXCHANGEONLINE_MULTIGEO", "EXCHANGE_STORAGE_50GB" }, new CommaDelimitedStringsConverter()) },
            { M365SuppressDirSyncedPropsUpdateWarnings, new ConfigurationParameterDescriptor(false, new BooleanParameterConverter()) },
            { M365GraphApiAppId, new ConfigurationParameterDescriptor("YOUR_GRAPH_API_APP_ID", new StringParameterConverter()) },
            { M365ExchangeOnlinePSAppId, new ConfigurationParameterDescriptor("YOUR_EXCHANGE_ONLINE_PS_APP_ID", new StringParameterConverter()) },
            { GroupUpdateMembershipTimeout, new ConfigurationParameterDescriptor(TimeSpan.FromMinutes(10), new TimespanParameterConverter()) },
            {
                AdsiPasswordSpellOut,
                new ConfigurationParameterDescriptor(
                    new Lazy<object>(() =>
                    {
                        // The resource stream is disposed as soon as the map is loaded. Because
                        // this runs inside a Lazy, the resource is read only when the default is
                        // first requested, and not when the class is initialised.
                        using (var stream = typeof(ConfigurationParameterProvider).Assembly.GetManifestResourceStream("Daldalio.Adaxes.Resources.SpellOutDictionary.xml"))
                        {
                            return SpellOutMap.LoadDefault(stream);
                        }
                    }),
                    new SpellOutDictionaryConverter())
            },
            {
                AdsiPasswordGenerationSettings,
                new ConfigurationParameterDescriptor(
                    new Lazy<object>(() =>
                    {
                        // Builds the default settings through the same DTO path that
                        // ConvertFromJson uses, so the default takes the same form as a value read
                        // back from JSON.
                        var dto = Daldalio.Adaxes.Models.Utils.PasswordGenerationSettingsDto.CreateDefault();
                        return PasswordGenerationSettings.FromDto(dto);
                    }),
                    new PasswordGenerationSettingsConverter())
            },
            {
                ReportsGenerationTimeout,
                new ConfigurationParameterDescriptor(TimeSpan.FromMinutes(10), new TimespanParameterConverter())
            },
            {
                ApprovalsPendingRequestsWarningThreshold,
                new ConfigurationParameterDescriptor(1000, new IntParameterConverter())
            },
            {
                ApprovalsStampApproversPeriod,
                new ConfigurationParameterDescriptor(TimeSpan.FromMinutes(10), new TimespanParameterConverter())
            },
            {
                M365SyncExternalResourcesCoefficient,
                new ConfigurationParameterDescriptor(10, new IntParameterConverter())
            },
            {
                MiscSyncExtendingObjectsPeriod,
                new ConfigurationParameterDescriptor(TimeSpan.FromMinutes(5), new TimespanParameterConverter())
            },
            {
                EntraAppSecretExpirationWarningDaysThreshold,
                new ConfigurationParameterDescriptor(7, new IntParameterConverter())
            },
        };

        #endregion

        #region Events

        /// <summary>
        /// Raised after every SetValue call, even when the stored value did not change. The sender
        /// is the provider's Type, because the class is static.
        /// </summary>
        public static event EventHandler ParametersChanged;

        #endregion

        #region Public methods

        /// <summary>
        /// Returns only the settings that have a valid stored entry, typed by their converters.
        /// Settings that are absent from the result fall back to their defaults in GetValue.
        /// </summary>
        public static IDictionary<string, object> GetModifiedParameters(IAdmObject configObj)
        {
            if (configObj == null)
            {
                throw new ArgumentNullException("configObj");
            }

            // The result is case-insensitive, like the descriptors table, so callers can look up
            // names in any casing.
            var result = new Dictionary<string, object>(descriptors.Count, StringComparer.OrdinalIgnoreCase);
            var settings = AdsiHelper.GetAttributeValues<string>(configObj, "adm-ConfigurationParameter", false);
            // An object with no adm-ConfigurationParameter values yields an empty dictionary,
            // which means every setting keeps its default.
            if (settings == null)
            {
                return result;
            }

            foreach (string nameValue in settings)
            {
                // Example: for "Logging.SqlQueryTimeout=60" the separator sits at index 23. The
                // name is the 23 characters before it, and the value is "60", which
                // IntParameterConverter turns into 60.
                int sepIdx = nameValue.IndexOf(nameValueSeparator);
                // Entries without a separator cannot be split into name and value, so they are
                // ignored and do not throw.
                if (sepIdx < 0)
                {
                    continue;
                }

                string parameterName = nameValue.Substring(0, sepIdx);
                ConfigurationParameterDescriptor descriptor;
                // Names that are not in the registry are skipped silently, so an unknown entry
                // never hides a known one.
                if (!descriptors.TryGetValue(parameterName, out descriptor))
                {
                    continue;
                }

                string directoryValue = string.Empty;
                // An entry that ends with '=' keeps an empty value. The converter then decides
                // what empty means: a string setting becomes "", a comma-delimited setting becomes
                // a one-element array holding "", and an int or bool setting fails to parse.
                if (sepIdx != nameValue.Length - 1)
                {
                    directoryValue = nameValue.Substring(sepIdx + 1);
                }

                object parameterValue;
                try
                {
                    parameterValue = descriptor.Converter.ConvertFromDirectoryValue(directoryValue);
                }
                catch (Exception exception)
                {
                    var options = new Utils.SystemLog.LogMessageOptions()
                    {
                        Exception = exception
                    };
                    Logger.Log(Utils.SystemLog.LogMessagesService.ErrorParseConfigurationParameterTemplate, parameterName, options);
                    continue;
                }

                // If the same name appears more than once, the indexer overwrites the earlier
                // value, so the last parsed entry wins.
                result[parameterName] = parameterValue;
            }
            return result;
        }

        /// <summary>
        /// Parses every stored entry on each call, then picks the requested one. Names that are not
        /// registered reach GetDefaultValue and throw NotSupportedException.
        /// </summary>
        public static object GetValue(IAdmObject configObj, string parameterName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");

            object result;
            return GetModifiedParameters(configObj).TryGetValue(parameterName, out result) ? result : GetDefaultValue(parameterName);
        }

        /// <summary>
        /// Replaces the stored entry for one setting. A null value only removes the entry, which
        /// restores the default. An unknown name throws in GetDescriptor before the directory is
        /// touched.
        /// </summary>
        public static void SetValue(IAdmObject configObj, string parameterName, object parameterValue)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");
            var descriptor = GetDescriptor(parameterName);
            // The prefix includes '=', so the match covers only this exact name and not another
            // name that merely begins with the same text.
            string nameValuePrefix = parameterName + nameValueSeparator;

            var settings = AdsiHelper.GetAttributeValues<string>(configObj, "adm-ConfigurationParameter", false);
            if (settings != null)
            {
                // Every matching entry is collected, including duplicates or entries in a
                // different casing, so that none of them outlives the new value.
                var settingsToDelete = new List<object>(1);
                foreach (string nameValue in settings)
                {
                    if (nameValue.StartsWith(nameValuePrefix, StringComparison.OrdinalIgnoreCase))
                    {
                        settingsToDelete.Add(nameValue);
                    }
                }

                // The deletion is committed separately, before the append, so the object never
                // holds the old and the new entry at the same time.
                if (settingsToDelete.Count > 0)
                {
                    ((IADs)configObj).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE, "adm-ConfigurationParameter", settingsToDelete.ToArray());
                    ((IAdmTop)configObj).SetInfoEx(new object[] { "adm-ConfigurationParameter" });
                }
            }

            // The converter casts the value to the type it expects. A value of the wrong type
            // throws here, after the old entry has already been deleted.
            if (parameterValue != null)
            {
                string directoryValue = descriptor.Converter.ConvertToDirectoryValue(parameterValue);
                string nameValue = parameterName + nameValueSeparator + directoryValue;
                ((IADs)configObj).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, "adm-ConfigurationParameter", new object[] { nameValue });
                ((IAdmTop)configObj).SetInfoEx(new object[] { "adm-ConfigurationParameter" });
            }

            OnParametersChanged(EventArgs.Empty);
        }

        /// <summary>
        /// For Lazy defaults, the first call builds the value and later calls return that same
        /// instance.
        /// </summary>
        public static object GetDefaultValue(string parameterName)
        {
            return GetDescriptor(parameterName).DefaultValue;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Returns a snapshot copy of the registered names, so callers cannot change the registry
        /// through it.
        /// </summary>
        internal static string[] GetSupportedParameters()
        {
            return descriptors.Keys.ToArray();
        }

        /// <summary>
        /// Converts a JSON value using the setting's own converter, which yields the typed object
        /// that ConvertToDirectoryValue expects.
        /// </summary>
        internal static object ConvertValueFromJson(string parameterName, string value)
        {
            return GetDescriptor(parameterName).Converter.ConvertFromJson(value);
        }

        internal static string ConvertValueToJson(string parameterName, object value)
        {
            return GetDescriptor(parameterName).Converter.ConvertToJson(value);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The single gate for name validation in every method except GetModifiedParameters, which
        /// skips unknown names instead of throwing.
        /// </summary>
        private static ConfigurationParameterDescriptor GetDescriptor(string parameterName)
        {
            ConfigurationParameterDescriptor result;
            if (!descriptors.TryGetValue(parameterName, out result))
            {
                throw new NotSupportedException();
            }
            return result;
        }

        /// <summary>
        /// Copies the delegate into a local variable first, so that an unsubscribe racing between
        /// the null check and the call cannot cause a NullReferenceException.
        /// </summary>
        private static void OnParametersChanged(EventArgs args)
        {
            EventHandler handler = ParametersChanged;
            if (handler != null)
            {
                handler(typeof(ConfigurationParameterProvider), args);
            }
        }

        #endregion

        #region Nested classes

        /// <summary>
        /// Holds either a ready default value or a Lazy&lt;object&gt; that builds it on demand.
        /// DefaultValue unwraps the Lazy transparently, so callers never see the wrapper.
        /// </summary>
        private class ConfigurationParameterDescriptor
        {
            private readonly object defaultValue;
            private readonly ConfigurationParameterConverter converter;

            public ConfigurationParameterDescriptor(object defaultValue, ConfigurationParameterConverter converter)
            {
                this.defaultValue = defaultValue;
                this.converter = converter;
            }

            public object DefaultValue
            {
                get
                {
                    // Lazy<object> built from a delegate is thread-safe by default, so concurrent
                    // first reads still run the factory only once.
                    var lazyDefault = defaultValue as Lazy<object>;
                    return lazyDefault != null ? lazyDefault.Value : defaultValue;
                }
            }

            public ConfigurationParameterConverter Converter
            {
                get
                {
                    return converter;
                }
            }
        }

        /// <summary>
        /// Describes how each setting moves between its typed form, its stored text and its JSON
        /// form. The base JSON methods use untyped object deserialization, so subclasses override
        /// ConvertFromJson to return their concrete type.
        /// </summary>
        private abstract class ConfigurationParameterConverter
        {
            public abstract object ConvertFromDirectoryValue(string directoryValue);
            public abstract string ConvertToDirectoryValue(object value);
            public virtual object ConvertFromJson(string value)
            {
                return JsonSerializationHelper.Deserialize<object>(value);
            }

            public virtual string ConvertToJson(object value)
            {
                return JsonSerializationHelper.Serialize(value);
            }
        }

        private class BooleanParameterConverter : ConfigurationParameterConverter
        {
            /// <summary>
            /// bool.Parse ignores case, so the "True" or "False" written by ConvertToDirectoryValue
            /// reads back correctly.
            /// </summary>
            public override object ConvertFromDirectoryValue(string directoryValue)
            {
                return bool.Parse(directoryValue);
            }

            public override string ConvertToDirectoryValue(object value)
            {
                return value.ToString();
            }

            public override object ConvertFromJson(string value)
            {
                return JsonSerializationHelper.Deserialize<bool>(value);
            }
        }

        private class TimespanParameterConverter : ConfigurationParameterConverter
        {
            /// <summary>
            /// Parses what TimeSpan.ToString writes. For example, TimeSpan.FromHours(3) is stored
            /// as "03:00:00" and reads back as three hours under the invariant culture.
            /// </summary>
            public override object ConvertFromDirectoryValue(string directoryValue)
            {
                return TimeSpan.Parse(directoryValue, CultureInfo.InvariantCulture);
            }

            public override string ConvertToDirectoryValue(object value)
            {
                return value.ToString();
            }

            public override object ConvertFromJson(string value)
            {
                return JsonSerializationHelper.Deserialize<TimeSpan>(value);
            }
        }

        private class CommaDelimitedStringsConverter : ConfigurationParameterConverter
        {
            /// <summary>
            /// Splits on every comma without trimming, so "A, B" yields "A" and " B". The split and
            /// join round-trip only for items that contain no commas.
            /// </summary>
            public override object ConvertFromDirectoryValue(string directoryValue)
            {
                return directoryValue.Split(',');
            }

            public override string ConvertToDirectoryValue(object value)
            {
                // The cast accepts both string[] and List<string>, because both implement
                // IList<string>.
                var list = (IList<string>)value;
                return string.Join(",", list.ToArray());
            }

            public override object ConvertFromJson(string value)
            {
                return JsonSerializationHelper.Deserialize<string[]>(value);
            }
        }

        private class IntParameterConverter : ConfigurationParameterConverter
        {
            /// <summary>
            /// Uses the invariant culture both ways, so stored numbers do not depend on the
            /// server's regional settings.
            /// </summary>
            public override object ConvertFromDirectoryValue(string directoryValue)
            {
                return int.Parse(directoryValue, CultureInfo.InvariantCulture);
            }

            public override string ConvertToDirectoryValue(object value)
            {
                return ((int)value).ToString(CultureInfo.InvariantCulture);
            }

            public override object ConvertFromJson(string value)
            {
                return JsonSerializationHelper.Deserialize<int>(value);
            }
        }

        private class StringParameterConverter : ConfigurationParameterConverter
        {
            /// <summary>
            /// Returns the stored text unchanged. Any '=' inside it survives, because
            /// GetModifiedParameters splits only at the first separator.
            /// </summary>
            public override object ConvertFromDirectoryValue(string directoryValue)
            {
                return directoryValue;
            }

            public override string ConvertToDirectoryValue(object value)
            {
                return (string)value;
            }


            public override object ConvertFromJson(string value)
            {
                return JsonSerializationHelper.Deserialize<string>(value);
            }
        }

        private class SpellOutDictionaryConverter : ConfigurationParameterConverter
        {
            /// <summary>
            /// The stored form is XML text that SpellOutMap builds and parses. JSON goes through
            /// SpellOutDictionaryDto instead, in both directions.
            /// </summary>
            public override object ConvertFromDirectoryValue(string directoryValue)
            {
                return SpellOutMap.FromXml(directoryValue);
            }

            public override string ConvertToDirectoryValue(object value)
            {
                var spellMap = (SpellOutMap)value;
                return spellMap.ToXml();
            }

            public override object ConvertFromJson(string value)
            {
                var dto = JsonSerializationHelper.Deserialize<SpellOutDictionaryDto>(value);
                return SpellOutMap.FromDto(dto);
            }

            public override string ConvertToJson(object value)
            {
                var spellMap = (SpellOutMap)value;
                SpellOutDictionaryDto dto = spellMap.ToDto();
                return JsonSerializationHelper.Serialize(dto);
            }
        }

        private class PasswordGenerationSettingsConverter : ConfigurationParameterConverter
        {
            /// <summary>
            /// Like the spell-out converter, this keeps XML as the stored form and a DTO as the
            /// JSON form. The two JSON overrides mirror each other, so a value written with
            /// ConvertToJson reads back with ConvertFromJson.
            /// </summary>
            public override object ConvertFromDirectoryValue(string directoryValue)
            {
                return PasswordGenerationSettings.FromXml(directoryValue);
            }

            public override string ConvertToDirectoryValue(object value)
            {
                var settings = (PasswordGenerationSettings)value;
                return settings.ToXml();
            }

            public override object ConvertFromJson(string value)
            {
                var dto = JsonSerializationHelper.Deserialize<PasswordGenerationSettingsDto>(value);
                return PasswordGenerationSettings.FromDto(dto);
            }

            public override string ConvertToJson(object value)
            {
                var settings = (PasswordGenerationSettings)value;
                PasswordGenerationSettingsDto dto = settings.ToDto();
                return JsonSerializationHelper.Serialize(dto);
            }
        }

        #endregion
    }
}
