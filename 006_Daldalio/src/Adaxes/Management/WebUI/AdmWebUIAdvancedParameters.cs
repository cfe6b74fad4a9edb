/*
 * Stores a fixed set of named settings, each tied to a value type by the static name2TypeMap
 * table, and keeps their values as strings in parametersMap, keyed by name. GetParameter turns the
 * stored strings back into typed values, and SetParameter turns typed values into strings; both
 * use the invariant culture. Names missing from the table make GetParameter return null and make
 * SetParameter throw NotSupportedException. XmlSerializer reads and writes parametersMap only
 * through ParametersInternal, one "param" element per entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
namespace Daldalio.Adaxes.Management.WebUI
{
	[XmlRoot("advancedParameters", Namespace="http://daldalio.com/adaxes")]
	public class AdmWebUIAdvancedParameters : AdmWebUIConfigurationSettingsContainer, IAdmWebUIAdvancedParameters
	{
		/// <summary>
		/// Returns null only for a name absent from name2TypeMap. A known name with no stored
		/// entry, no stored strings or no parsable string yields a parameter whose values are null.
		/// Strings that fail to parse are dropped, e.g. stored {"5", "x"} for an Integer parameter
		/// gives [5].
		/// </summary>
		public IAdmWebUIAdvancedParameter GetParameter(string nameArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(nameArg, "nameArg");
			int valueType;
			// The type comes from the static table, not from the stored ValueType attribute, so a
			// different stored valueType has no effect on reading.
			if (!name2TypeMap.TryGetValue(nameArg, out valueType))
			{
				return null;
			}
			AdvancedParameter parameter;
			if (!parametersMap.TryGetValue(nameArg, out parameter))
			{
				return new AdmWebUIAdvancedParameter(nameArg, null);
			}
			if (parameter.SerializedValues == null || parameter.SerializedValues.Length == 0)
			{
				return new AdmWebUIAdvancedParameter(nameArg, null);
			}
			List<object> values = new List<object>(parameter.SerializedValues.Length);
			foreach (string serializedValue in parameter.SerializedValues)
			{
				object value = DeserializeValue(serializedValue, valueType);
				if (value != null)
				{
					values.Add(value);
				}
			}
			if (values.Count == 0)
			{
				return new AdmWebUIAdvancedParameter(nameArg, null);
			}
			return new AdmWebUIAdvancedParameter(parameter.Name, values.ToArray());
		}

		/// <summary>
		/// Null items in Values are skipped. If nothing is left to store, the entry is removed, so
		/// an empty parameter is never serialized. Otherwise the stored entry is replaced as a
		/// whole.
		/// </summary>
		public void SetParameter(IAdmWebUIAdvancedParameter parameterArg)
		{
			if (parameterArg == null)
			{
				throw new ArgumentNullException("parameterArg");
			}
			int valueType;
			if (!name2TypeMap.TryGetValue(parameterArg.Name, out valueType))
			{
				throw new NotSupportedException();
			}
			AdvancedParameter parameter = new AdvancedParameter();
			parameter.Name = parameterArg.Name;
			parameter.ValueType = valueType;
			if (parameterArg.Values != null)
			{
				List<string> serializedValues = new List<string>(parameterArg.Values.Length);
				for (int i = 0; i < parameterArg.Values.Length; i++)
				{
					object value = parameterArg.Values[i];
					if (value == null)
					{
						continue;
					}
					// String and Boolean values are cast directly, so a value of another type
					// throws InvalidCastException. Integer goes through Convert.ToInt32, so "12"
					// or 12L become "12", 3.7 rounds to "4", and out-of-range numbers throw
					// OverflowException.
					string serializedValue = SerializeValue(value, valueType);
					serializedValues.Add(serializedValue);
				}
				parameter.SerializedValues = serializedValues.ToArray();
			}
			if (parameter.SerializedValues == null || parameter.SerializedValues.Length == 0)
			{
				parametersMap.Remove(parameterArg.Name);
			}
			else
			{
				parametersMap[parameterArg.Name] = parameter;
			}
		}

		/// <summary>
		/// The getter returns a snapshot array of the stored entries. The setter clears the map and
		/// then skips null entries and unnamed entries, and for a repeated name it keeps only the
		/// first.
		/// </summary>
		[XmlElement("param", Namespace="http://daldalio.com/adaxes")]
		public AdvancedParameter[] ParametersInternal
		{
			get
			{
				return parametersMap.Values.ToArray();
			}
			set
			{
				parametersMap.Clear();
				if (value == null)
				{
					return;
				}
				foreach (AdvancedParameter parameter in value)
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
		/// Uses the default string comparer, so keys are matched case-sensitively, the same way as
		/// in name2TypeMap.
		/// </summary>
		private Dictionary<string, AdvancedParameter> parametersMap =
			new Dictionary<string, AdvancedParameter>();

		private static string SerializeValue(object value, int parameterType)
		{
			switch (parameterType)
			{
				case ParameterTypes.String:
				{
					return (string)value;
				}
				case ParameterTypes.Integer:
				{
					return Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(
						CultureInfo.InvariantCulture);
				}
				case ParameterTypes.Boolean:
				{
					// Produces "True" or "False", which bool.TryParse in DeserializeValue reads
					// back.
					return ((bool)value).ToString(CultureInfo.InvariantCulture);
				}
			}
			throw new NotSupportedException();
		}

		private static object DeserializeValue(string serializedValue, int parameterType)
		{
			switch (parameterType)
			{
				case ParameterTypes.String:
				{
					return serializedValue;
				}
				case ParameterTypes.Integer:
				{
					int result;
					// Parsing uses the invariant culture, like SerializeValue, so stored numbers
					// read back the same whatever the server culture is.
					if (!int.TryParse(serializedValue, NumberStyles.Integer, CultureInfo.InvariantCulture,
						out result))
					{
						return null;
					}
					return result;
				}
				case ParameterTypes.Boolean:
				{
					bool result;
					if (!bool.TryParse(serializedValue, out result))
					{
						return null;
					}
					return result;
				}
			}
			// An unrecognised type code gives null, and GetParameter drops null values.
			return null;
		}

		/// <summary>
		/// The only parameter names accepted, with the value type of each. The ordinal comparer
		/// means the case of a name must match exactly.
		/// </summary>
		private static readonly Dictionary<string, int> name2TypeMap =
			new Dictionary<string, int>(StringComparer.Ordinal)
				{
					//
					// Common
					//
					{ "Common.DisplayNameProperties", ParameterTypes.String },
					//
					// Security
					//
					{ "Security.IFrameEmbeddingAllowed", ParameterTypes.Boolean },
					{
						"Security.EncryptSensitiveDataEnabled",
						ParameterTypes.Boolean
					},
					{ "Security.AuthTicketLifeTime", ParameterTypes.Integer },
					{ "Security.SignInSessionLifeTime", ParameterTypes.Integer },
					{
						"Security.RequestSigningEnabled",
						ParameterTypes.Boolean
					},
					{
						"Security.AllowedForRedirectionHosts",
						ParameterTypes.String
					},
					//
					// Common
					//
					{
						"Common.UseMyPropertiesPageAsDefault",
						ParameterTypes.Boolean
					},
					//
					// Security
					//
					{
						"Security.IsLegacyAuthEndpointEnabled",
						ParameterTypes.Boolean
					}
				};

		// Used for serialization.
		private static class ParameterTypes
		{
			/// <summary>
			/// These codes are written to the valueType attribute, so changing them changes the
			/// meaning of stored data.
			/// </summary>
			public const int String = 0;
			public const int Integer = 1;
			public const int Boolean = 2;
		}

		/// <summary>
		/// One "param" element: a name attribute, a valueType attribute, and one "value" element
		/// per serialized string.
		/// </summary>
		public class AdvancedParameter
		{
			[XmlAttribute("name")]
			public string Name
			{
				get
				{
					return name;
				}
				set
				{
					name = value;
				}
			}
			private string name;

			[XmlAttribute("valueType")]
			public int ValueType
			{
				get
				{
					return valueType;
				}
				set
				{
					valueType = value;
				}
			}
			private int valueType;

			[XmlElement("value", Namespace="http://daldalio.com/adaxes")]
			public string[] SerializedValues
			{
				get
				{
					return serializedValues;
				}
				set
				{
					serializedValues = value;
				}
			}
			private string[] serializedValues;
		}
	}
}
