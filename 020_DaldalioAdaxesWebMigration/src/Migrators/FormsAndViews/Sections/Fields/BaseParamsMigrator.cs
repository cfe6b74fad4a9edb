/*
 * Shared base for migrators that turn a field's legacy key/value configuration into typed web UI
 * parameters. It gives subclasses static readers that look up one key and return an enum, string,
 * boolean or string array. Each reader throws on a null collection or an empty key name and falls
 * back on a missing key. It also declares an empty OnPostMigrate hook that subclasses can override
 * to adjust the owning item after migration.
 */
using System;
using System.Configuration;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections.Fields
{
	internal abstract class BaseParamsMigrator : MigratorBase
	{
		/// <summary>
		/// Empty by default; AccountOptionsParamsMigrator overrides it to clear the item's
		/// parameters.
		/// </summary>
		internal virtual void OnPostMigrate(IAdmWebUIDirectoryPropertiesSectionItem item)
		{
		}

		protected static T GetEnumValue<T>(string parameterName, KeyValueConfigurationCollection parameters, T defaultValue)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");

			// The generic constraint cannot require an enum, so it is checked at run time.
			if (!typeof(T).IsEnum)
			{
				throw new ArgumentException("Type given must be an Enum");
			}

			KeyValueConfigurationElement element = parameters[parameterName];
			if (element == null)
			{
				return defaultValue;
			}

			// An empty value is treated like a missing key, because Enum.Parse would reject it.
			if (string.IsNullOrEmpty(element.Value))
			{
				return defaultValue;
			}

			try
			{
				// Enum.Parse is case-sensitive here and accepts member names, comma-separated
				// names such as "A, B" for combined flags, or numeric text.
				return (T)Enum.Parse(typeof(T), element.Value);
			}
			catch (ArgumentException)
			{
				// An unknown name makes Enum.Parse throw ArgumentException, so bad text yields the
				// default instead of failing the migration.
				return defaultValue;
			}
		}

		protected static string GetStringValue(string parameterName, KeyValueConfigurationCollection parameters, string defaultValue)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");

			KeyValueConfigurationElement element = parameters[parameterName];
			if (element == null)
			{
				return defaultValue;
			}
			// Only a missing key gives the default; a key with an empty value returns that empty
			// string.
			return element.Value;
		}

		protected static bool GetBooleanValue(string parameterName, KeyValueConfigurationCollection parameters, bool defaultValue)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");

			KeyValueConfigurationElement element = parameters[parameterName];
			if (element == null)
			{
				return defaultValue;
			}

			bool result;
			// Boolean.TryParse accepts only "true" or "false", ignoring case and surrounding
			// whitespace, so "1" or "yes" fall back to the default.
			if (Boolean.TryParse(element.Value, out result))
			{
				return result;
			}
			return defaultValue;
		}

		protected static string[] GetStringArrayValue(string parameterName, KeyValueConfigurationCollection parameters)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");

			KeyValueConfigurationElement element = parameters[parameterName];
			if (element == null)
			{
				// There is no default parameter; callers get null for a missing key or an empty
				// value.
				return null;
			}

			if (string.IsNullOrEmpty(element.Value))
			{
				return null;
			}

			StringArrayConverter converter = new StringArrayConverter();
			// StringArrayConverter splits comma-separated text, so "user,contact" becomes a
			// two-element array.
			return (string[])converter.ConvertFrom(element.Value);
		}
	}
}
