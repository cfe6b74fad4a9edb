/*
 * Reads and writes mailbox database options whose Value is a list of database GUIDs. Reading
 * accepts either a JSON array or a single GUID string, so both old and new payloads load into the
 * array form. The compatibility version given at construction picks the written shape: versions
 * older than the Adaxes20262 constant get a single GUID, while newer or null versions get an
 * array. The service-side flag decides whether a list with several items may be cut to its first
 * item for old versions.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	internal class LegacyMailboxDbOptionsDtoJsonConverter : JsonConverter<MailboxDBOptionsDto>
	{
		private readonly bool isServiceSide;
		private readonly Version compatibilityVersion;

		public LegacyMailboxDbOptionsDtoJsonConverter(Version compatibilityVersion, bool isServiceSide)
		{
			this.compatibilityVersion = compatibilityVersion;
			this.isServiceSide = isServiceSide;
		}

		public override MailboxDBOptionsDto Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			MailboxDBOptionsDto result = new MailboxDBOptionsDto();

			// Names follow the options' naming policy; for example, a camel-case policy turns
			// Enabled into enabled.
			string enabledPropertyName = GetPropertyName(nameof(result.Enabled), options);
			string valuePropertyName = GetPropertyName(nameof(result.Value), options);
			string hiddenPropertyName = GetPropertyName(nameof(result.Hidden), options);

			// Starts on the opening brace and stops on the closing one. Properties that are absent
			// keep their defaults: Enabled is false, and Value and Hidden are null.
			while (reader.TokenType != JsonTokenType.EndObject)
			{
				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					string propertyName = reader.GetString();
					reader.Read();
					if (propertyName == enabledPropertyName)
					{
						result.Enabled = reader.GetBoolean();
					}
					else if (propertyName == valuePropertyName)
					{
						// An array is read as is, and a single GUID string is wrapped into a
						// one-item array. JSON null leaves Value null.
						if(reader.TokenType == JsonTokenType.StartArray)
						{
							result.Value = JsonSerializer.Deserialize<Guid[]>(ref reader, options);
						}
						else if(reader.TokenType != JsonTokenType.Null)
						{
							result.Value = new[] { reader.GetGuid() };
						}
					}
					else if (propertyName == hiddenPropertyName)
					{
						result.Hidden = reader.GetBoolean();
					}
					else
					{
						// Unknown properties are skipped whole, including any nested objects or
						// arrays.
						reader.Skip();
					}
				}

				reader.Read();
			}

			return result;
		}

		public override void Write(Utf8JsonWriter writer, MailboxDBOptionsDto value, JsonSerializerOptions options)
		{
			ExceptionHelper.ThrowIfNull(writer, nameof(writer));
			ExceptionHelper.ThrowIfNull(value, nameof(value));
			ExceptionHelper.ThrowIfNull(options, nameof(options));

			writer.WriteStartObject();

			string enabledPropertyName = GetPropertyName(nameof(value.Enabled), options);
			writer.WriteBoolean(enabledPropertyName, value.Enabled);

			// A null compatibility version is not treated as legacy, so it gets the array format.
			bool isLegacyVersion = this.compatibilityVersion != null && this.compatibilityVersion < AdaxesVersions.Adaxes20262;

			string valuePropertyName = GetPropertyName(nameof(value.Value), options);
			if (isLegacyVersion)
			{
				// A null list and an empty list both become JSON null, so an empty array reads
				// back as null.
				if (value.Value == null || value.Value.Length == 0)
				{
					writer.WriteNull(valuePropertyName);
				}
				else if (value.Value.Length == 1 || this.isServiceSide)
				{
					writer.WriteString(valuePropertyName, value.Value[0]);
				}
				else
				{
					throw new NotSupportedException();
				}
			}
			else
			{
				if (value.Value == null || value.Value.Length == 0)
				{
					writer.WriteNull(valuePropertyName);
				}
				else
				{
					writer.WritePropertyName(valuePropertyName);
					JsonSerializer.Serialize(writer, value.Value, options);
				}
			}

			// Hidden is written only when it is set, which matches Read leaving it null when it is
			// absent.
			if (value.Hidden != null)
			{
				string hiddenPropertyName = GetPropertyName(nameof(value.Hidden), options);
				writer.WriteBoolean(hiddenPropertyName, (bool)value.Hidden);
			}

			writer.WriteEndObject();
		}

		private static string GetPropertyName(string name, JsonSerializerOptions options)
		{
			// Without a naming policy, the C# name is used unchanged.
			return options.PropertyNamingPolicy?.ConvertName(name) ?? name;
		}
	}
}
