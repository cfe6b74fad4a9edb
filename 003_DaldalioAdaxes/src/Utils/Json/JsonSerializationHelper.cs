/*
 * Central entry point for System.Text.Json serialization, with options chosen by a compatibility
 * version. Every Serialize and Deserialize overload obtains its options from GetOptions. A null
 * version, or one at or past the last breaking version, uses the shared Options. An older version
 * maps to options built for the breaking version still in force, cached per version. CreateOptions
 * copies the prototype settings and adds the version-dependent converters and a type info
 * modifier. SetServiceContext sets the flag those converters receive and rebuilds Options.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

#pragma warning disable SAXX2007        // Use DeployBehavior, FallbackBehavior or UnreachableBehavior

namespace Daldalio.Adaxes.Utils.Json
{
	public static class JsonSerializationHelper
	{
		#region API
		public static string Serialize<T>(T obj)
		{
			return Serialize(obj, compatibilityVersion: null);
		}

		public static string Serialize<T>(T obj, Version compatibilityVersion)
		{
			var options = GetOptions(compatibilityVersion);
			return JsonSerializer.Serialize(obj, options);
		}

		public static void Serialize<T>(T obj, Stream utf8Json)
		{
			Serialize(obj, utf8Json, compatibilityVersion: null);
		}

		public static void Serialize<T>(T obj, Stream utf8Json, Version compatibilityVersion)
		{
			var options = GetOptions(compatibilityVersion);
			JsonSerializer.Serialize(utf8Json, obj, options);
		}

		public static T Deserialize<T>(string json)
		{
			return Deserialize<T>(json, compatibilityVersion: null);
		}

		public static T Deserialize<T>(string json, Version compatibilityVersion)
		{
			var options = GetOptions(compatibilityVersion);
			return JsonSerializer.Deserialize<T>(json, options);
		}

		public static T Deserialize<T>(Stream utf8Json)
		{
			ExceptionHelper.ThrowIfNull(utf8Json, nameof(utf8Json));
			return Deserialize<T>(utf8Json, compatibilityVersion: null);
		}

		public static T Deserialize<T>(Stream utf8Json, Version compatibilityVersion)
		{
			ExceptionHelper.ThrowIfNull(utf8Json, nameof(utf8Json));
			var options = GetOptions(compatibilityVersion);
			return JsonSerializer.Deserialize<T>(utf8Json, options);
		}

		public static bool TryDeserialize<T>(string json, out T result)
		{
			return TryDeserialize(json, compatibilityVersion: null, out result);
		}

		public static bool TryDeserialize<T>(string json, Version compatibilityVersion, out T result)
		{
			// Null or empty input returns false without parsing. Any exception thrown during
			// deserialization also yields false, with result set to default.
			if (String.IsNullOrEmpty(json))
			{
				result = default;
				return false;
			}

			try
			{
				result = Deserialize<T>(json, compatibilityVersion);
				return true;
			}
			catch (Exception)
			{
				result = default;
				return false;
			}
		}

		public static string GetPropertyName(string name, JsonSerializerOptions options)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
			ExceptionHelper.ThrowIfNull(options, nameof(options));

			// Applies the options' naming policy when one is set. Options built here inherit the
			// Web defaults, which use camel case, so "DisplayName" becomes "displayName".
			return options.PropertyNamingPolicy?.ConvertName(name) ?? name;
		}

		/// <summary>
		/// Must be called before options are first used, because CreateOptions captures
		/// isServiceSide at that moment; Options is rebuilt here.
		/// </summary>
		internal static void SetServiceContext()
		{
			isServiceSide = true;
			Options = CreateOptions();
		}

		public const string DefaultTypeDiscriminator = "type";

		/// <summary>
		/// Must stay in ascending order, because GetOptions takes the first entry greater than the
		/// requested version.
		/// </summary>
		private static readonly Version[] breakingVersions = {
			AdaxesVersions.Adaxes20262,
		};

		private static readonly Dictionary<Version, JsonSerializerOptions> optionsCache = new();

		// Preferrably has to be create on module initialization.
		//
		private static readonly JsonSerializerOptions prototype = new(JsonSerializerOptions.Web)
		{
			IncludeFields = true,
			AllowOutOfOrderMetadataProperties = true,
			DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
			PropertyNameCaseInsensitive = true,
			Converters = { new EnumJsonConverterFactory() },
		};

		/// <summary>
		/// Static initializers run in textual order, so prototype and optionsCache are already set
		/// when this call runs CreateOptions. Moving this line above them would break that call.
		/// </summary>
		public static JsonSerializerOptions Options = CreateOptions();
		private static bool isServiceSide;

		private static JsonSerializerOptions GetOptions(
			Version compatibilityVersion = null)
		{
			Version optionsVersion = null;
			if (compatibilityVersion != null)
			{
				for (int i = 0; i < breakingVersions.Length; i++)
				{
					var breakingVersion = breakingVersions[i];
					// With the single entry, a version below it gives i == 0 and the 0.0 key. A
					// version equal to or above it finds no greater entry, so the shared Options
					// are used.
					if (breakingVersion > compatibilityVersion)
					{
						if (i == 0)
						{
							optionsVersion = new Version(0, 0);
							break;
						}
						else
						{
							optionsVersion = breakingVersions[i - 1];
							break;
						}
					}
				}
			}
			if (optionsVersion == null)
			{
				return Options;
			}
			else
			{
				// The lock guards the shared dictionary, so each version key gets one options
				// instance that is then reused.
				lock (optionsCache)
				{
					if (!optionsCache.TryGetValue(optionsVersion, out var options))
					{
						options = CreateOptions(optionsVersion);
						optionsCache.Add(optionsVersion, options);
					}
					return options;
				}
			}
		}

		private static JsonSerializerOptions CreateOptions(Version breakingVersion = null)
		{
			// The copy constructor carries over the prototype settings and its enum converter
			// factory. The mailbox converter is added for every version, with isServiceSide read
			// at this moment.
			var options = new JsonSerializerOptions(prototype)
			{
				Converters = {
					new LegacyMailboxDbOptionsDtoJsonConverter(breakingVersion, isServiceSide),
				}
			};
			LegacyAccessControlForServersSettingsDtoJsonConverter.RegisterIfRequired(breakingVersion, options.Converters);
			LegacyDirectoryRootDtoJsonConverter.RegisterIfRequired(breakingVersion, options.Converters);
			LegacyActionDtoBaseJsonConverter.RegisterIfRequired(breakingVersion, options.Converters);

			// Each options instance gets its own resolver, so the reference modifier can differ by
			// version.
			var typeInfoResolver = new DefaultJsonTypeInfoResolver();
			DirectoryObjectReferenceDtoConverter.AddTypeInfoModifier(typeInfoResolver, breakingVersion);
			options.TypeInfoResolver = typeInfoResolver;

			return options;
		}
		#endregion
	}
}
