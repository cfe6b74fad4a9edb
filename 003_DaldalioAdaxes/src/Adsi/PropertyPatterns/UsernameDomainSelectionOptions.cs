/*
 * Defines one domain's username-suffix rule, serialized as XML with a mode, an optional default
 * domain and a list of specific domains. The converter packs each rule into a directory string
 * "domain:xml" and unpacks it again. It finds the entry for a given domain by a case-insensitive
 * prefix match on the domain name and colon. An empty XML part deserializes to null, and IsDefault
 * counts null as not default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.PropertyPatterns
{
	/// <exclude />
	[Serializable]
	[XmlRoot("options", Namespace = "")]
	[Guid("C7009696-B7E6-45B3-8B0F-B61D05F2E9E3")]
	[ComVisible(true)]
	public class UsernameDomainSelectionOptions : IAdmUsernameDomainSelectionOptions
	{
		[XmlAttribute("mode")]
		public UsernameDomainSelectionMode Mode { get; set; }

		/// <summary>
		/// Each domain is written as a repeated domain element under the root, not as an attribute.
		/// </summary>
		[XmlElement("domain")]
		public string[] SpecificDomains { get; set; }

		[XmlAttribute("default")]
		public string DefaultDomain { get; set; }

		/// <summary>
		/// Null or empty input returns null without calling the serializer.
		/// </summary>
		public static UsernameDomainSelectionOptions Deserialize(string xml)
		{
			if (!string.IsNullOrEmpty(xml))
			{
				return XmlSerializationHelper.DeserializeObjectByXmlSerializer<UsernameDomainSelectionOptions>(xml);
			}
			return null;
		}

		public string Serialize()
		{
			return XmlSerializationHelper.SerializeObjectByXmlSerializer(this, true, true);
		}

		/// <summary>
		/// Only the AlwaysUseDefault mode counts as default. A null rule is reported as not
		/// default.
		/// </summary>
		public static bool IsDefault(IAdmUsernameDomainSelectionOptions options)
		{
			if (options == null)
			{
				return false;
			}

			return options.Mode == UsernameDomainSelectionMode.AlwaysUseDefault;
		}
	}

	internal static class UsernameDomainSelectionOptionsConverter
	{
		private const char separator = ':';

		/// <summary>
		/// Returns null for no input, whereas the array parser returns an empty array. A pair whose
		/// Value is not a UsernameDomainSelectionOptions becomes null through the as cast, and
		/// BuildDirectoryValue then throws.
		/// </summary>
		public static string[] ToDirectoryValue(IAdmKeyValuePair[] options)
		{
			if (options.IsNullOrEmpty())
			{
				return null;
			}

			var result = new List<string>(options.Length);
			result.AddRange(options.Select(option => BuildDirectoryValue(option.Key, option.Value as UsernameDomainSelectionOptions)));
			return result.ToArray();
		}

		public static IAdmKeyValuePair[] FromDirectoryValue(string[] values)
		{
			if (values.IsNullOrEmpty())
			{
				return Array.Empty<IAdmKeyValuePair>();
			}

			var result = new List<IAdmKeyValuePair>(values.Length);
			foreach (var value in values)
			{
				// Each value becomes a pair of domain and parsed options. Either part can be null,
				// depending on the split.
				var (domain, optionsXml) = SplitDirectoryValue(value);
				result.Add(new AdmKeyValuePair(domain, UsernameDomainSelectionOptions.Deserialize(optionsXml)));
			}

			return result.ToArray();
		}

		/// <summary>
		/// Returns the first value whose prefix matches the domain, so later duplicates for the
		/// same domain are ignored.
		/// </summary>
		public static IAdmUsernameDomainSelectionOptions FromDirectoryValue(string domain, string[] values)
		{
			if (values.IsNullOrEmpty())
			{
				return null;
			}

			foreach (var value in values)
			{
				if (IsDirectoryValueForDomain(value, domain))
				{
					var (_, optionsValue) = SplitDirectoryValue(value);
					return UsernameDomainSelectionOptions.Deserialize(optionsValue);
				}
			}

			return null;
		}

		public static string DomainFromDirectoryValue(string value)
		{
			// Returns null for a null or empty value, and also for a value with no colon.
			return value.IsNullOrEmpty() ? null : SplitDirectoryValue(value).domain;
		}

		private static string BuildDirectoryValue(string domain, UsernameDomainSelectionOptions options)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domain, nameof(domain));
			ExceptionHelper.ThrowIfNull(options, nameof(options));

			return string.Concat(domain, separator, options.Serialize());
		}

		/// <summary>
		/// Only the first colon splits, so colons inside the XML are kept.
		/// "corp.example:&lt;options …/&gt;" gives ("corp.example", "&lt;options …/&gt;").
		/// "corp.example:" gives a null options part. A value with no colon gives a null domain and
		/// the whole string as options.
		/// </summary>
		private static (string domain, string options) SplitDirectoryValue(string value)
		{
			var idx = value.IndexOf(separator);
			return
				(
					domain: (idx < 0) ? null : value.Substring(0, idx),
					options: (idx == value.Length - 1) ? null : value.Substring(idx + 1)
				);

		}

		private static bool IsDirectoryValueForDomain(string value, string domain)
		{
			// The colon is part of the prefix, so domain "corp" does not match a value starting
			// with "corp.example:". The comparison ignores case.
			return value.StartsWith($"{domain}{separator}", StringComparison.OrdinalIgnoreCase);
		}
	}
}
