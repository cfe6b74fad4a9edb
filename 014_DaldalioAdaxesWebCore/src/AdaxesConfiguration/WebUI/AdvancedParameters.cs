/*
 * Turns a list of AdvancedParameter entries into typed Web UI settings, and turns those settings
 * back into entries. The constructor scans the entries by exact, case-sensitive name and picks up
 * nine known security and display settings; any setting not found keeps a built-in default. It
 * also records every name whose entry is not flagged unsupported. GetAllParameters rebuilds one
 * entry per known setting from the current values and marks an entry unsupported when that record
 * lacks its name. In that way the set of supported names carries over from input to output.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
	public class AdvancedParameters
	{
		private const bool DefaultEncryptSensitiveDataEnabled = true;

		private const bool DefaultRequestSigningEnabled = true;

		private const int DefaultAuthTicketLifeTime = 30;

		private const int DefaultSignInSessionLifeTime = 10;

		private const bool DefaultIFrameEmbeddingAllowed = false;

		private const bool DefaultUseMyPropertiesPageAsDefault = false;

		private const bool DefaultIsLegacyAuthEndpointEnabled = false;

		/// <summary>
		/// A single "*" entry is the host list used when the input has no such parameter or gives
		/// it no values. GetAllParameters also reports "*" as that parameter's default.
		/// </summary>
		private static readonly string[] DefaultAllowedForRedirectionHosts = new string[1] { "*" };

		private static readonly string[] DefaultDisplayNameProperties = Array.Empty<string>();

		/// <summary>
		/// The initializers repeat the Default constants, so a setting absent from the input keeps
		/// its default without any further step.
		/// </summary>
		private readonly bool encryptSensitiveDataEnabled = true;

		private readonly bool requestSigningEnabled = true;

		private readonly int authTicketLifeTime = 30;

		private readonly int signInSessionLifeTime = 10;

		private readonly bool iFrameEmbeddingAllowed;

		/// <summary>
		/// These two collections stay null during the scan when their parameter is absent and are
		/// filled with defaults at the end of the constructor.
		/// </summary>
		private readonly ReadOnlyCollection<string> allowedForRedirectionHosts;

		private readonly ReadOnlyCollection<string> displayNameProperties;

		private readonly bool useMyPropertiesPageAsDefault;

		private readonly bool isLegacyAuthEndpointEnabled;

		/// <summary>
		/// Holds the names of input entries not marked IsNotSupported. CreateParameter reads it to
		/// set the flag on output entries.
		/// </summary>
		private readonly HashSet<string> supportedParams = new HashSet<string>();

		public int AuthTicketLifeTime
		{
			get
			{
				return authTicketLifeTime;
			}
		}

		public int SignInSessionLifeTime
		{
			get
			{
				return signInSessionLifeTime;
			}
		}

		public bool EncryptSensitiveDataEnabled
		{
			get
			{
				return encryptSensitiveDataEnabled;
			}
		}

		public bool IFrameEmbeddingAllowed
		{
			get
			{
				return iFrameEmbeddingAllowed;
			}
		}

		public bool RequestSigningEnabled
		{
			get
			{
				return requestSigningEnabled;
			}
		}

		public ReadOnlyCollection<string> AllowedForRedirectionHosts
		{
			get
			{
				return allowedForRedirectionHosts;
			}
		}

		public ReadOnlyCollection<string> DisplayNameProperties
		{
			get
			{
				return displayNameProperties;
			}
		}

		public bool UseMyPropertiesPageAsDefault
		{
			get
			{
				return useMyPropertiesPageAsDefault;
			}
		}

		public bool IsLegacyAuthEndpointEnabled
		{
			get
			{
				return isLegacyAuthEndpointEnabled;
			}
		}

		public AdvancedParameters(IEnumerable<AdvancedParameter> parameters)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			StringComparer instance = StringComparer.Ordinal;
			foreach (AdvancedParameter parameter in parameters)
			{
				// Support is recorded before the name match, so unknown names also enter the set,
				// though only the nine known names are ever looked up. If a name appears twice,
				// the later entry's value overwrites the earlier one.
				if (!parameter.IsNotSupported)
				{
					supportedParams.Add(parameter.Name);
				}
				// The match is ordinal, so a name that differs only in case is ignored.
				// ExtractValue unboxes the first value to bool, so a first value of another type
				// throws InvalidCastException.
				if (instance.Equals("Security.EncryptSensitiveDataEnabled", parameter.Name))
				{
					encryptSensitiveDataEnabled = ExtractValue(parameter, true);
				}
				else if (instance.Equals("Security.RequestSigningEnabled", parameter.Name))
				{
					requestSigningEnabled = ExtractValue(parameter, true);
				}
				else if (instance.Equals("Security.AuthTicketLifeTime", parameter.Name))
				{
					// The value is read as object and passed to Convert.ToInt32, so any
					// convertible value works: a boxed long 45 or the string "45" both give 45. A
					// null or empty value list gives 30, and a null first element gives 0.
					authTicketLifeTime = Convert.ToInt32(ExtractValue<object>(parameter, DefaultAuthTicketLifeTime));
				}
				else
				{
					// This check stands apart from the chain that follows, but since the names
					// differ, an entry can match at most one of them.
					if (instance.Equals("Security.SignInSessionLifeTime", parameter.Name))
					{
						signInSessionLifeTime = Convert.ToInt32(ExtractValue<object>(parameter, DefaultSignInSessionLifeTime));
					}
					if (instance.Equals("Security.IFrameEmbeddingAllowed", parameter.Name))
					{
						iFrameEmbeddingAllowed = ExtractValue(parameter, false);
					}
					else if (instance.Equals("Security.AllowedForRedirectionHosts", parameter.Name))
					{
						// ExtractValues casts each element to string, so a non-string element
						// throws InvalidCastException. An empty value list yields the "*" default.
						allowedForRedirectionHosts = ExtractValues(parameter, DefaultAllowedForRedirectionHosts);
					}
					else if (instance.Equals("Common.DisplayNameProperties", parameter.Name))
					{
						displayNameProperties = ExtractValues(parameter, DefaultDisplayNameProperties);
					}
					else if (instance.Equals("Common.UseMyPropertiesPageAsDefault", parameter.Name))
					{
						useMyPropertiesPageAsDefault = ExtractValue(parameter, false);
					}
					else if (instance.Equals("Security.IsLegacyAuthEndpointEnabled", parameter.Name))
					{
						isLegacyAuthEndpointEnabled = ExtractValue(parameter, false);
					}
				}
			}
			// Reached as null only when no entry with the name was seen, since ExtractValues never
			// returns null.
			if (displayNameProperties == null)
			{
				displayNameProperties = new ReadOnlyCollection<string>(DefaultDisplayNameProperties);
			}
			if (allowedForRedirectionHosts == null)
			{
				allowedForRedirectionHosts = new ReadOnlyCollection<string>(DefaultAllowedForRedirectionHosts);
			}
		}

		/// <summary>
		/// Emits nine entries in a fixed order, one per known setting, whatever names the input
		/// held. Each entry carries the current value and that setting's default.
		/// </summary>
		public AdvancedParameter[] GetAllParameters()
		{
			List<AdvancedParameter> list = new List<AdvancedParameter>();
			AdvancedParameter item = CreateParameter("Security.EncryptSensitiveDataEnabled", encryptSensitiveDataEnabled, true);
			list.Add(item);
			item = CreateParameter("Security.RequestSigningEnabled", requestSigningEnabled, true);
			list.Add(item);
			item = CreateParameter("Security.AuthTicketLifeTime", authTicketLifeTime, DefaultAuthTicketLifeTime);
			list.Add(item);
			item = CreateParameter("Security.SignInSessionLifeTime", signInSessionLifeTime, DefaultSignInSessionLifeTime);
			list.Add(item);
			item = CreateParameter("Security.IFrameEmbeddingAllowed", iFrameEmbeddingAllowed, false);
			list.Add(item);
			// The collection overload is used here, and the default passed is the single "*"
			// element rather than the array.
			item = CreateParameter("Security.AllowedForRedirectionHosts", allowedForRedirectionHosts, DefaultAllowedForRedirectionHosts[0]);
			list.Add(item);
			// This setting has no default element. Casting null to string lets the compiler infer
			// string as the type argument.
			item = CreateParameter("Common.DisplayNameProperties", displayNameProperties, (string)null);
			list.Add(item);
			item = CreateParameter("Common.UseMyPropertiesPageAsDefault", useMyPropertiesPageAsDefault, false);
			list.Add(item);
			item = CreateParameter("Security.IsLegacyAuthEndpointEnabled", isLegacyAuthEndpointEnabled, false);
			list.Add(item);
			return list.ToArray();
		}

		/// <summary>
		/// Wraps a scalar in a one-element object array, boxing value types.
		/// </summary>
		private AdvancedParameter CreateParameter<T>(string name, T value, T defaultValue)
		{
			return CreateParameter(name, new object[1] { value }, defaultValue);
		}

		private AdvancedParameter CreateParameter<T>(string name, ReadOnlyCollection<T> values, T defaultValue)
		{
			object[] objects;
			// An empty collection is written with null values rather than an empty array.
			// ExtractValues treats null and empty alike, so on reading back it becomes the
			// default; for DisplayNameProperties that is again empty.
			if (values.Count == 0)
			{
				objects = null;
			}
			else
			{
				objects = new object[values.Count];
				for (int i = 0; i < objects.Length; i++)
				{
					objects[i] = values[i];
				}
			}
			return CreateParameter(name, objects, defaultValue);
		}

		private AdvancedParameter CreateParameter(string name, object[] values, object defaultValue)
		{
			// An entry counts as supported only if the input held an unflagged entry of that name.
			// A setting missing from the input is therefore marked unsupported, even though it
			// carries its default value.
			bool isNotSupported = !supportedParams.Contains(name);
			return new AdvancedParameter(name, values, defaultValue, isNotSupported);
		}

		private static T ExtractValue<T>(AdvancedParameter parameter, T defaultValue)
		{
			// A null or empty value list falls back to the default. Otherwise only the first
			// element is used, so values {true, false} give true. When T is object, any value
			// passes the cast.
			if (parameter.Values == null || parameter.Values.Length == 0)
			{
				return defaultValue;
			}
			return (T)parameter.Values[0];
		}

		private static ReadOnlyCollection<T> ExtractValues<T>(AdvancedParameter parameter, T[] defaultValue)
		{
			if (parameter.Values == null || parameter.Values.Length == 0)
			{
				return new ReadOnlyCollection<T>(defaultValue);
			}
			// Copies into a fresh array, so later changes to the parameter's Values do not reach
			// the returned collection.
			T[] array = new T[parameter.Values.Length];
			for (int i = 0; i < parameter.Values.Length; i++)
			{
				array[i] = (T)parameter.Values[i];
			}
			return new ReadOnlyCollection<T>(array);
		}
	}
}
