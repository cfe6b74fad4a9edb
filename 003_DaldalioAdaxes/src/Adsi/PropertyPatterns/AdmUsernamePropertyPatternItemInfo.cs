/*
 * Holds the property-pattern settings for a username and the per-domain rules that choose which
 * UPN suffixes may follow it. The rules are stored as raw directory strings of the form
 * "domain:xml". DomainOptions parses them lazily and caches the result until RawDomainOptions
 * changes. The static helpers use the same raw strings and the registered domain list from the
 * service context. They compute the default suffix or the allowed suffixes for one domain, or
 * merge a new set of raw rules into an existing one.
 */
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Adsi.PropertyPatterns
{
	[Serializable]
	internal class AdmUsernamePropertyPatternItemInfo : AdmPropertyPatternItemInfo, IAdmUsernamePropertyPatternItemInfo, IAdmPropertyPatternItemInfo
	{
		private IAdmKeyValuePair[] domainOptions = null;
		private string[] rawDomainOptions;

		public IAdmKeyValuePair[] DomainOptions
		{
			get
			{
				// Parses on first read and caches the result. The array parser returns an empty
				// array, not null, when there are no raw values, so the cache is filled even then.
				return (domainOptions == null) ? domainOptions = UsernameDomainSelectionOptionsConverter.FromDirectoryValue(rawDomainOptions) : domainOptions;
			}
		}

		internal string[] RawDomainOptions
		{
			get
			{
				return rawDomainOptions;
			}
			set
			{
				// Clearing the cache here makes the next DomainOptions read re-parse the new raw
				// strings instead of returning stale data.
				rawDomainOptions = value;
				domainOptions = null;
			}
		}

		public AdmUsernamePropertyPatternItemInfo(
			string propertyName,
			object defaultValue,
			bool generateDefaultValueDuringCreating,
			bool generateDefaultValueDuringEditing,
			bool isPropertyRequired,
			IAdmPropertyPatternConstraintInfo[] constraints,
			string hint,
			ADM_PROPERTYPATTERNINFOMODE_ENUM propertyInfoMode,
			string customHelpText,
			string[] domainOptions)
			: base(propertyName, defaultValue, generateDefaultValueDuringCreating, generateDefaultValueDuringEditing,
				isPropertyRequired, constraints, hint, propertyInfoMode, customHelpText)
		{
			// Assigned through the property so the cache-reset rule applies from the start.
			RawDomainOptions = domainOptions;
		}

		internal static string GetDefaultUpnSuffix(IAdmServiceContext context, string domain, string[] domainOptions)
		{
			ExceptionHelper.ThrowIfNull(context, nameof(context));
			ExceptionHelper.ThrowIfNullOrEmpty(domain, nameof(domain));

			// Null when there are no raw options or none start with this domain's name followed by
			// a colon.
			var options = UsernameDomainSelectionOptionsConverter.FromDirectoryValue(domain, domainOptions);

			var registeredDomains = ((IAdmManagedDomainsOps)context.GetServiceObject(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MANAGEDDOMAINSOPS)).GetRegisteredDomains();
			// Domain names are matched ignoring case. A domain that is not registered gets no
			// suffix choice at all.
			var domainInfo = registeredDomains.FirstOrDefault(d => string.Equals(d.Name, domain, StringComparison.OrdinalIgnoreCase));
			if (domainInfo == null)
			{
				return domain;
			}
			// An empty configured default falls back to the domain name itself.
			var defaultUpnSuffix = domainInfo.DefaultUpnSuffix.IsNullOrEmpty() ? domain : domainInfo.DefaultUpnSuffix;

			// No rule, the AlwaysUseDefault mode, or a rule without a default domain all give the
			// domain's default suffix.
			if (options is null or { Mode: UsernameDomainSelectionMode.AlwaysUseDefault } or { DefaultDomain: null or "" })
			{
				return defaultUpnSuffix;
			}

			// The result uses the spelling from the domain's own suffix list. For example,
			// DefaultDomain "SALES.example" with suffix "sales.example" returns "sales.example". A
			// default domain not in that list falls back to the default suffix.
			var allowedSuffix = domainInfo.UpnSuffixes.FirstOrDefault(d => StringComparer.OrdinalIgnoreCase.Equals(d, options.DefaultDomain));

			return allowedSuffix.IsNullOrEmpty() ? defaultUpnSuffix : allowedSuffix;
		}

		public static string[] GetAllowedUpnSuffix(IAdmServiceContext context, string domain, string[] domainOptions)
		{
			ExceptionHelper.ThrowIfNull(context, nameof(context));
			ExceptionHelper.ThrowIfNullOrEmpty(domain, nameof(domain));

			// Same lookup as in GetDefaultUpnSuffix. Null means no rule exists for this domain.
			var options = UsernameDomainSelectionOptionsConverter.FromDirectoryValue(domain, domainOptions);

			var registeredDomains = ((IAdmManagedDomainsOps)context.GetServiceObject(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MANAGEDDOMAINSOPS)).GetRegisteredDomains();
			var domainInfo = registeredDomains.FirstOrDefault(d => string.Equals(d.Name, domain, StringComparison.OrdinalIgnoreCase));
			if (domainInfo == null)
			{
				return [domain];
			}
			var defaultUpnSuffix = domainInfo.DefaultUpnSuffix.IsNullOrEmpty() ? domain : domainInfo.DefaultUpnSuffix;

			if (options is null or { Mode: UsernameDomainSelectionMode.AlwaysUseDefault })
			{
				// Only the default suffix is allowed, with the same empty-value fallback to the
				// domain name.
				return [defaultUpnSuffix];
			}

			if (options.Mode == UsernameDomainSelectionMode.ShowAll)
			{
				// ShowAll returns the domain's suffix list without filtering or removing
				// duplicates.
				return domainInfo.UpnSuffixes;
			}

			// The set drops duplicates that differ only in case and compares ignoring case. Its
			// ToArray order is not guaranteed to follow the suffix list. The default suffix is
			// included only when it is also in UpnSuffixes.
			var allowedSuffixes = new HashSet<string>(domainInfo.UpnSuffixes, StringComparer.OrdinalIgnoreCase);

			if (options.Mode == UsernameDomainSelectionMode.AlwaysUseSpecific)
			{
				// AlwaysUseSpecific keeps at most one suffix: the registered one equal to
				// DefaultDomain, or none.
				allowedSuffixes.IntersectWith([options.DefaultDomain]);
			}
			else if (options.Mode == UsernameDomainSelectionMode.ShowSpecific)
			{
				// ShowSpecific keeps only the listed suffixes. A null list leaves nothing allowed.
				allowedSuffixes.IntersectWith(options.SpecificDomains ?? Array.Empty<string>());
			}
			else if (options.Mode == UsernameDomainSelectionMode.HideSpecific)
			{
				// HideSpecific removes the listed suffixes. For example, suffixes {a.com, b.com,
				// c.com} with hidden [B.COM] give {a.com, c.com}. Any mode not named above returns
				// the whole deduplicated set.
				allowedSuffixes.ExceptWith(options.SpecificDomains ?? Array.Empty<string>());
			}

			return allowedSuffixes.ToArray();
		}

		/// <summary>
		/// If <paramref name="newOptions"/> contains options for domains that have no options or only default options in
		/// <paramref name="currentOptions"/>, stores in <paramref name="merged"/> a new array that holds the entries of
		/// <paramref name="currentOptions"/> for the other domains followed by those entries of <paramref name="newOptions"/>.
		/// When <paramref name="currentOptions"/> is null or empty, <paramref name="merged"/> is a copy of
		/// <paramref name="newOptions"/>.
		/// <para>
		/// Returns <c>false</c> when:
		/// <list type="bullet">
		///   <item><description>
		///   <paramref name="newOptions"/> is null or empty.
		///   </description></item>
		///   <item><description>
		///   <paramref name="currentOptions"/> is null or empty AND every entry in
		///   <paramref name="newOptions"/> has the <c>AlwaysUseDefault</c> mode.
		///   </description></item>
		///   <item><description>
		///   All domains in <paramref name="newOptions"/> already have non-default options in <paramref name="currentOptions"/>.
		///   </description></item>
		/// </list>
		/// </para>
		/// </summary>
		internal static bool MergeDomainOptions(string[] currentOptions, string[] newOptions, out string[] merged)
		{
			merged = null;
			if (newOptions.IsNullOrEmpty())
			{
				return false;
			}

			if (currentOptions.IsNullOrEmpty())
			{
				foreach (var newOption in newOptions)
				{
					// Each raw entry is parsed on its own. An entry with an empty options part
					// parses to null, which IsDefault treats as not default, so it also triggers
					// the copy.
					var parsedNewOption = UsernameDomainSelectionOptionsConverter.FromDirectoryValue(new string[] { newOption });
					if (!parsedNewOption.IsNullOrEmpty() && !UsernameDomainSelectionOptions.IsDefault((IAdmUsernameDomainSelectionOptions)parsedNewOption[0].Value))
					{
						// The whole new array is copied, including any AlwaysUseDefault entries,
						// once a single non-default entry is found.
						merged = (string[])newOptions.Clone();
						return true;
					}
				}
				return false;
			}

			HashSet<string> domainsToMerge = null;
			foreach (var newOption in newOptions)
			{
				var newDomain = UsernameDomainSelectionOptionsConverter.DomainFromDirectoryValue(newOption);
				var currentOption = UsernameDomainSelectionOptionsConverter.FromDirectoryValue(newDomain, currentOptions);
				// IsDefault returns false for null, so the explicit null check is needed to treat
				// a missing current rule as replaceable.
				if (currentOption is null || UsernameDomainSelectionOptions.IsDefault(currentOption))
				{
					// Created only on the first match, so null afterwards means no domain needs
					// merging.
					domainsToMerge ??= new HashSet<string>(StringComparer.OrdinalIgnoreCase);
					domainsToMerge.Add(newDomain);
				}
			}

			if (domainsToMerge is null)
			{
				return false;
			}

			// Current entries of the domains that are not merged go first, then the new entries of the merged domains.
			var mergedList = new List<string>();
			// For example, current ["a:…ShowAll", "b:…AlwaysUseDefault"] and new ["b:…", "c:…"]
			// mark b and c for merging. The result is ["a:…", new "b:…", "c:…"].
			foreach (var option in currentOptions)
			{
				var domain = UsernameDomainSelectionOptionsConverter.DomainFromDirectoryValue(option);
				if (!domainsToMerge.Contains(domain))
				{
					mergedList.Add(option);
				}
			}

			foreach (var option in newOptions)
			{
				var domain = UsernameDomainSelectionOptionsConverter.DomainFromDirectoryValue(option);
				if (domainsToMerge.Contains(domain))
				{
					mergedList.Add(option);
				}
			}

			merged = mergedList.ToArray();
			return true;
		}
	}
}
