/*
 * Stores a fixed set of named advanced Web interface settings as typed values, while persisting
 * them to XML as strings. A static map fixes which names are allowed and whether each holds
 * strings, integers or booleans. GetParameter and SetParameter convert between the typed public
 * AdvancedParameter and the nested string-based one kept in parametersMap. ToDto and FromDto build
 * on those two methods, so DTO values go through the same type conversion and checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    /// <summary>
    /// A name plus a list of values; the Value property views that list as a single value.
    /// </summary>
    public class AdvancedParameter
    {
        private readonly string name;
        private object[] values;

        public AdvancedParameter(string name, object[] values)
        {
            this.name = name;
            this.values = values;
        }

        public string Name => name;

        public object[] Values
        {
            get => values;
            set => values = value;
        }

        public object Value
        {
            // A null or empty list reads as null, and assigning null clears the list rather than
            // storing a one-element array holding null.
            get => (values == null || values.Length == 0) ? null : values[0];
            set => values = value == null ? null : new[] { value };
        }
    }

    [System.Xml.Serialization.XmlRoot("advancedParameters", Namespace = "http://daldalio.com/adaxes")]
    public class AdvancedParameters : ConfigurationSettingsContainer
    {
        private const string ns = "http://daldalio.com/adaxes";

        /// <summary>
        /// Type codes stored in the valueType XML attribute; they choose the conversion in
        /// SerializeValue and DeserializeValue.
        /// </summary>
        private static class ParameterTypes
        {
            public const int String = 0;
            public const int Integer = 1;
            public const int Boolean = 2;
        }

        /// <summary>
        /// The only names GetParameter and SetParameter accept. The type here, not the one saved in
        /// XML, decides how values are read.
        /// </summary>
        private static readonly Dictionary<string, int> nameToTypeMap = new Dictionary<string, int>(StringComparer.Ordinal)
        {
            { "Common.DisplayNameProperties", ParameterTypes.String },
            { "Security.IFrameEmbeddingAllowed", ParameterTypes.Boolean },
            { "Security.EncryptSensitiveDataEnabled", ParameterTypes.Boolean },
            { "Security.AuthTicketLifeTime", ParameterTypes.Integer },
            { "Security.SignInSessionLifeTime", ParameterTypes.Integer },
            { "Security.RequestSigningEnabled", ParameterTypes.Boolean },
            { "Security.AllowedForRedirectionHosts", ParameterTypes.String },
            { "Common.UseMyPropertiesPageAsDefault", ParameterTypes.Boolean }
        };

        /// <summary>
        /// Keyed by parameter name with the default case-sensitive string comparison. SetParameter
        /// removes entries left without values.
        /// </summary>
        private Dictionary<string, AdvancedParameter> parametersMap = new Dictionary<string, AdvancedParameter>();

        /// <summary>
        /// XML form of a parameter: its name, its type code and its values as strings.
        /// </summary>
        public class AdvancedParameter
        {
            private string name;
            private int valueType;
            private string[] serializedValues;

            [System.Xml.Serialization.XmlAttribute("name")]
            public string Name
            {
                get => name;
                set => name = value;
            }

            [System.Xml.Serialization.XmlAttribute("valueType")]
            public int ValueType
            {
                get => valueType;
                set => valueType = value;
            }

            [System.Xml.Serialization.XmlElement("value", Namespace = ns)]
            public string[] SerializedValues
            {
                get => serializedValues;
                set => serializedValues = value;
            }
        }

        [System.Xml.Serialization.XmlElement("param", Namespace = ns)]
        public AdvancedParameter[] ParametersInternal
        {
            get => parametersMap.Values.ToArray();
            // Replaces the whole map. Null or unnamed entries are skipped, and for a repeated name
            // the first occurrence wins. Names outside nameToTypeMap are still kept, so they
            // survive a save but are never returned by GetParameter.
            set
            {
                parametersMap.Clear();

                if (value == null)
                {
                    return;
                }

                foreach (var parameter in value)
                {
                    if (parameter != null && !string.IsNullOrEmpty(parameter.Name)
                        && !parametersMap.ContainsKey(parameter.Name))
                    {
                        parametersMap.Add(parameter.Name, parameter);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null only for names outside nameToTypeMap. A known name that is unset, has no
        /// values or has only unparsable ones yields a parameter with null Values. For example,
        /// stored values "30" and "abc" for an integer parameter give Values holding the single
        /// integer 30.
        /// </summary>
        public TopLevelElements.AdvancedParameter GetParameter(string nameArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(nameArg, nameof(nameArg));

            if (!nameToTypeMap.TryGetValue(nameArg, out var valueType))
            {
                return null;
            }

            if (!parametersMap.TryGetValue(nameArg, out var existingParameter))
            {
                return new TopLevelElements.AdvancedParameter(nameArg, null);
            }

            if (existingParameter.SerializedValues == null || existingParameter.SerializedValues.Length == 0)
            {
                return new TopLevelElements.AdvancedParameter(nameArg, null);
            }

            var values = new List<object>(existingParameter.SerializedValues.Length);
            foreach (string serializedValue in existingParameter.SerializedValues)
            {
                var value = DeserializeValue(serializedValue, valueType);
                if (value != null)
                {
                    values.Add(value);
                }
            }

            return values.Count == 0 ? new TopLevelElements.AdvancedParameter(nameArg, null) : new TopLevelElements.AdvancedParameter(existingParameter.Name, values.ToArray());
        }

        /// <summary>
        /// Throws for an unknown name and converts each non-null value to its string form. When
        /// nothing is left, the entry is removed, so setting null or an empty array deletes the
        /// parameter.
        /// </summary>
        public void SetParameter(TopLevelElements.AdvancedParameter parameterArg)
        {
            if (parameterArg == null)
            {
                throw new System.ArgumentNullException(nameof(parameterArg));
            }

            if (!nameToTypeMap.TryGetValue(parameterArg.Name, out var valueType))
            {
                throw new System.NotSupportedException();
            }

            var parameter = new AdvancedParameter
            {
                Name = parameterArg.Name,
                ValueType = valueType,
            };

            if (parameterArg.Values != null)
            {
                var values = new List<string>(parameterArg.Values.Length);
                foreach (var value in parameterArg.Values)
                {
                    if (value == null)
                    {
                        continue;
                    }

                    // A value of the wrong runtime type throws here because SerializeValue casts;
                    // for instance, a string passed to a boolean parameter throws.
                    var serializedValue = SerializeValue(value, valueType);
                    values.Add(serializedValue);
                }

                parameter.SerializedValues = values.ToArray();
            }

            // No parameter values (value == null in dto).
            if (parameter.SerializedValues == null || parameter.SerializedValues.Length == 0)
            {
                parametersMap.Remove(parameterArg.Name);
                return;
            }

            parametersMap[parameterArg.Name] = parameter;
        }

        /// <summary>
        /// Emits every known name in this fixed order, including unset ones with null Values,
        /// because GetParameter never returns null for a known name.
        /// </summary>
        public AdvancedParameterDto[] ToDto()
        {
            var list = new List<AdvancedParameterDto>();

            AddParameter("Security.AllowedForRedirectionHosts", list);
            AddParameter("Security.AuthTicketLifeTime", list);
            AddParameter("Security.SignInSessionLifeTime", list);
            AddParameter("Common.DisplayNameProperties", list);
            AddParameter("Security.EncryptSensitiveDataEnabled", list);
            AddParameter("Security.IFrameEmbeddingAllowed", list);
            AddParameter("Security.RequestSigningEnabled", list);
            AddParameter("Common.UseMyPropertiesPageAsDefault", list);

            return list.ToArray();
        }

        /// <summary>
        /// Applies only the parameters present in the DTO; all others keep their stored values. An
        /// unknown name throws NotSupportedException after earlier entries have already been
        /// applied. A null values array on an entry clears that parameter.
        /// </summary>
        public void FromDto(AdvancedParameterDto[] dto)
        {
            foreach (var dtoParam in dto)
            {
                if (dtoParam == null || string.IsNullOrEmpty(dtoParam.Name))
                {
                    continue;
                }

                var parameter = GetParameter(dtoParam.Name);
                if (parameter == null)
                {
                    throw new System.NotSupportedException();
                }

                parameter.Values = dtoParam.Values;
                SetParameter(parameter);
            }
        }

        private void AddParameter(string name, List<AdvancedParameterDto> list)
        {
            var existingParameter = GetParameter(name);

            if (existingParameter == null)
            {
                return;
            }

            list.Add(new AdvancedParameterDto(existingParameter.Name, existingParameter.Values));
        }

        /// <summary>
        /// Integers go through Convert.ToInt32, so an integer parameter also accepts other numeric
        /// types or numeric strings. For example, the long 15 and the string "15" both become "15".
        /// Values outside the Int32 range throw OverflowException.
        /// </summary>
        private static string SerializeValue(object value, int parameterType)
        {
            switch (parameterType)
            {
                case ParameterTypes.String:
                    return (string)value;
                case ParameterTypes.Integer:
                    return System.Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case ParameterTypes.Boolean:
                    return ((bool)value).ToString(CultureInfo.InvariantCulture);
                default:
                    throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Returns null instead of throwing for a value that does not parse or for an unknown type
        /// code; GetParameter drops such values. bool.TryParse accepts "True" or "false" in any
        /// letter case.
        /// </summary>
        private static object DeserializeValue(string serializedValue, int parameterType)
        {
            switch (parameterType)
            {
                case ParameterTypes.String:
                    return serializedValue;

                case ParameterTypes.Integer:
                    if (!int.TryParse(serializedValue, System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture, out var intValue))
                    {
                        return null;
                    }

                    return intValue;

                case ParameterTypes.Boolean:
                    if (!bool.TryParse(serializedValue, out var boolValue))
                    {
                        return null;
                    }

                    return boolValue;

                default:
                    return null;
            }
        }
    }
}
