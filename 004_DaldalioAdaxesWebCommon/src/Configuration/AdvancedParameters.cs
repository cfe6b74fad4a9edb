/*
 * Turns a list of named AdvancedParameter entries into a fixed set of typed settings, and turns
 * those settings back into parameters. The constructor walks the input once and compares each
 * entry against nine known names by ordinal comparison. It reads a single value through
 * ExtractValue or a list through ExtractValues, and records every name not flagged as unsupported
 * in supportedParams. GetAllParameters rebuilds exactly one parameter per known setting through
 * the CreateParameter overloads, which use supportedParams to set IsNotSupported on each result.
 * Every field is readonly, so the settings cannot change after construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

// ReSharper disable InconsistentNaming

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	/// <summary>
	/// Represents advanced parameters.
	/// </summary>
	public class AdvancedParameters
	{
		/// <summary>
		/// The lone "*" entry is the default host list, and GetAllParameters reports that element
		/// as the host setting's default value.
		/// </summary>
		private static readonly string[] DefaultAllowedForRedirectionHosts = { "*" };
		/// <summary>
		/// GetAllParameters reports null, not this empty array, as the display-name default.
		/// </summary>
		private static readonly string[] DefaultDisplayNameProperties = new string[0];

		private const bool DefaultEncryptSensitiveDataEnabled = true;
		private const bool DefaultRequestSigningEnabled = true;
		private const int DefaultAuthTicketLifeTime = 30;
        private const int DefaultSignInSessionLifeTime = 10;
		private const bool DefaultIFrameEmbeddingAllowed = false;
		private const bool DefaultUseMyPropertiesPageAsDefault = false;
		private const bool DefaultIsLegacyAuthEndpointEnabled = false;

		/// <summary>
		/// Field initializers give each scalar setting its default, and the constructor overwrites
		/// only those whose names appear in the input.
		/// </summary>
		private readonly bool iFrameEmbeddingAllowed = DefaultIFrameEmbeddingAllowed;
		/// <summary>
		/// The two collections have no initializer, so they stay null until a matching parameter
		/// arrives or the fallback after the loop fills them.
		/// </summary>
		private readonly ReadOnlyCollection<string> allowedForRedirectionHosts;
		private readonly ReadOnlyCollection<string> displayNameProperties;
		private readonly bool useMyPropertiesPageAsDefault = DefaultUseMyPropertiesPageAsDefault;

		private readonly bool isLegacyAuthEndpointEnabled = DefaultIsLegacyAuthEndpointEnabled;
		private readonly bool encryptSensitiveDataEnabled = DefaultEncryptSensitiveDataEnabled;
		private readonly bool requestSigningEnabled = DefaultRequestSigningEnabled;
		private readonly int authTicketLifeTime = DefaultAuthTicketLifeTime;
		private readonly int signInSessionLifeTime = DefaultSignInSessionLifeTime;

        /// <summary>
        /// Holds every input name whose IsNotSupported flag is false, including names this class
        /// doesn't otherwise recognise.
        /// </summary>
        private readonly HashSet<string> supportedParams = new HashSet<string>();

        #region Constructors

        public AdvancedParameters(IEnumerable<AdvancedParameter> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Ordinal comparison is case-sensitive, so "security.requestsigningenabled" matches
            // nothing and the setting keeps its default.
            var nameComparer = StringComparer.Ordinal;

            // A name that appears more than once takes its last value. The loop throws a
            // NullReferenceException on a null element, and an InvalidCastException when a value's
            // boxed type differs from the setting's type (for example a string given for a
            // switch); the lifetimes take any number type.
            foreach (var parameter in parameters)
            {
                // An entry flagged not supported is still applied to its setting below; the flag
                // only keeps its name out of supportedParams.
                if (!parameter.IsNotSupported)
                {
                    supportedParams.Add(parameter.Name);
                }

                // Each name is tested in its own if, not else-if, so every entry is compared
                // against all nine names.
                if (nameComparer.Equals("Security.EncryptSensitiveDataEnabled", parameter.Name))
                {
                    // The first element wins, so Values {false, true} gives false; null or empty
                    // Values keeps the default.
                    encryptSensitiveDataEnabled = ExtractValue(parameter, DefaultEncryptSensitiveDataEnabled);
                }

                if (nameComparer.Equals("Security.RequestSigningEnabled", parameter.Name))
                {
                    requestSigningEnabled = ExtractValue(parameter, DefaultRequestSigningEnabled);
                }

                if (nameComparer.Equals("Security.AuthTicketLifeTime", parameter.Name))
                {
                    // Reading the value as object and passing it through Convert.ToInt32 accepts a
                    // boxed long 45 or a double 12.6, which rounds to 13. A null first element
                    // gives 0, and a value outside the int range throws OverflowException.
                    authTicketLifeTime = Convert.ToInt32(ExtractValue<object>(parameter, DefaultAuthTicketLifeTime));
                }

                if (nameComparer.Equals("Security.SignInSessionLifeTime", parameter.Name))
                {
                    signInSessionLifeTime = Convert.ToInt32(ExtractValue<object>(parameter, DefaultSignInSessionLifeTime));
                }

                if (nameComparer.Equals("Security.IFrameEmbeddingAllowed", parameter.Name))
                {
                    iFrameEmbeddingAllowed = ExtractValue(parameter, DefaultIFrameEmbeddingAllowed);
                }

                if (nameComparer.Equals("Security.AllowedForRedirectionHosts", parameter.Name))
                {
                    // Null or empty Values falls back to the "*" list, so this path cannot
                    // configure an empty host list.
                    allowedForRedirectionHosts = ExtractValues<string>(parameter, DefaultAllowedForRedirectionHosts);
                }

                if (nameComparer.Equals("Common.DisplayNameProperties", parameter.Name))
                {
                    // Null or empty Values gives the empty default list here.
                    displayNameProperties = ExtractValues<string>(parameter, DefaultDisplayNameProperties);
                }

                if (nameComparer.Equals("Common.UseMyPropertiesPageAsDefault", parameter.Name))
                {
                    useMyPropertiesPageAsDefault = ExtractValue(parameter, DefaultUseMyPropertiesPageAsDefault);
                }

				if (nameComparer.Equals("Security.IsLegacyAuthEndpointEnabled", parameter.Name))
				{
					isLegacyAuthEndpointEnabled = ExtractValue(parameter, DefaultIsLegacyAuthEndpointEnabled);
				}
			}

            // These fallbacks run only when no entry named these settings arrived, so both list
            // properties are never null after construction.
            if (displayNameProperties == null)
            {
                displayNameProperties = new ReadOnlyCollection<string>(DefaultDisplayNameProperties);
            }

            if (allowedForRedirectionHosts == null)
            {
                allowedForRedirectionHosts = new ReadOnlyCollection<string>(DefaultAllowedForRedirectionHosts);
            }
        }

        #endregion

        #region Properties

		/// <summary>
		/// The authentication cookie lifetime in minutes.
		/// </summary>
		public int AuthTicketLifeTime
		{
			get { return authTicketLifeTime; }
		}

        /// <summary>
        /// Read through Convert.ToInt32 like AuthTicketLifeTime, with a default of 10.
        /// </summary>
        public int SignInSessionLifeTime
        {
            get { return signInSessionLifeTime; }
        }

		/// <summary>
		/// Specifies whether sensitive data transferred between browser and back-end is encrypted.
		/// </summary>
		public bool EncryptSensitiveDataEnabled
		{
			get { return encryptSensitiveDataEnabled; }
		}

		/// <summary>
		/// Specifies whether embedding of application pages to HTML frames is allowed.
		/// </summary>
		public bool IFrameEmbeddingAllowed
		{
			get { return iFrameEmbeddingAllowed; }
		}

		/// <summary>
		/// Specifies whether client-side request signing is allowed.
		/// </summary>
		public bool RequestSigningEnabled
		{
			get { return requestSigningEnabled; }
		}

		/// <summary>
		/// The names of the domains where redirect links could point to.
		/// </summary>
		public ReadOnlyCollection<string> AllowedForRedirectionHosts
		{
			get { return allowedForRedirectionHosts; }
		}

		/// <summary>
		/// The names of attributes which values are used for name substitution. 
		/// </summary>
		public ReadOnlyCollection<string> DisplayNameProperties
		{
			get { return displayNameProperties; }
		}

        /// <summary>
        /// Specifies whether Web UI displays My Account page by default instead of Dashboard.
        /// </summary>
        public bool UseMyPropertiesPageAsDefault
        {
            get { return useMyPropertiesPageAsDefault; }
        }

		/// <summary>
		/// Specifies whether weak legacy authentication endpoint is enabled.
		/// </summary>
		public bool IsLegacyAuthEndpointEnabled
		{
			get { return isLegacyAuthEndpointEnabled; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets the array of all parameters.
		/// </summary>
        public AdvancedParameter[] GetAllParameters()
        {
		    // The result always holds nine entries in this fixed order, whatever names the
		    // constructor received; input names outside the nine are not returned.
		    var parametersList = new List<AdvancedParameter>();

		    var param = CreateParameter("Security.EncryptSensitiveDataEnabled", encryptSensitiveDataEnabled, DefaultEncryptSensitiveDataEnabled);
		    parametersList.Add(param);

		    param = CreateParameter("Security.RequestSigningEnabled", requestSigningEnabled, DefaultRequestSigningEnabled);
		    parametersList.Add(param);

		    param = CreateParameter("Security.AuthTicketLifeTime", authTicketLifeTime, DefaultAuthTicketLifeTime);
		    parametersList.Add(param);

            param = CreateParameter("Security.SignInSessionLifeTime", signInSessionLifeTime, DefaultSignInSessionLifeTime);
            parametersList.Add(param);

            param = CreateParameter("Security.IFrameEmbeddingAllowed", iFrameEmbeddingAllowed, DefaultIFrameEmbeddingAllowed);
		    parametersList.Add(param);
            
		    // Passing the string element rather than the array makes T string, so the call binds
		    // to the collection overload and DefaultValue holds the single string "*".
		    param = CreateParameter("Security.AllowedForRedirectionHosts", allowedForRedirectionHosts, DefaultAllowedForRedirectionHosts[0]);
		    parametersList.Add(param);

		    // The (string) cast lets T be inferred as string, so the collection overload is chosen
		    // and DefaultValue is null.
		    param = CreateParameter("Common.DisplayNameProperties", displayNameProperties, (string)null);
		    parametersList.Add(param);

            param = CreateParameter("Common.UseMyPropertiesPageAsDefault", useMyPropertiesPageAsDefault, DefaultUseMyPropertiesPageAsDefault);
            parametersList.Add(param);

			param = CreateParameter("Security.IsLegacyAuthEndpointEnabled", isLegacyAuthEndpointEnabled, DefaultIsLegacyAuthEndpointEnabled);
			parametersList.Add(param);
			
			return parametersList.ToArray();
        }

		#endregion

		#region Private Methods

		/// <summary>
		/// Wraps a scalar, boxed if it is a value type, in a one-element Values array.
		/// </summary>
		private AdvancedParameter CreateParameter<T>(string name, T value, T defaultValue)
		{
            return CreateParameter(name, new object[] { value }, defaultValue);
        }

        /// <summary>
        /// Copies the collection into a new object array. An empty collection becomes null Values,
        /// so feeding the output back to the constructor restores the default list.
        /// </summary>
        private AdvancedParameter CreateParameter<T>(string name, ReadOnlyCollection<T> values, T defaultValue)
        {
            object[] arrValues;

            if (values.Count == 0)
            {
                arrValues = null;
            }
            else
            {
                arrValues = new object[values.Count];
                for (int i = 0; i < arrValues.Length; i++)
                {
                    arrValues[i] = values[i];
                }
            }

            return CreateParameter(name, arrValues, defaultValue); 
        }

        private AdvancedParameter CreateParameter(string name, object[] values, object defaultValue)
        {
            // Built from an empty input list, all nine output entries are marked not supported.
            bool isNotSupported = !supportedParams.Contains(name);

            return new AdvancedParameter(
                name,
                values,
                defaultValue,
                isNotSupported);
        }

	    /// <summary>
	    /// Only null or empty Values yields the default. For a value-type T, a null first element
	    /// throws NullReferenceException on unboxing.
	    /// </summary>
	    private static T ExtractValue<T>(AdvancedParameter parameter, T defaultValue)
        {
            if (parameter.Values == null || parameter.Values.Length == 0)
            {
                return defaultValue;
            }

            return (T)parameter.Values[0];
        }

        /// <summary>
        /// Casts every element into a new array, while the default array is wrapped directly rather
        /// than copied.
        /// </summary>
        private static ReadOnlyCollection<T> ExtractValues<T>(AdvancedParameter parameter, T[] defaultValue)
        {
            if (parameter.Values == null || parameter.Values.Length == 0)
            {
                return new ReadOnlyCollection<T>(defaultValue);
            }

            var length = parameter.Values.Length;
            var values = new T[length];

            for (int i = 0; i < length; i++)
            {
                values[i] = (T)parameter.Values[i];
            }

            return new ReadOnlyCollection<T>(values);
        }

        #endregion
    }
}
