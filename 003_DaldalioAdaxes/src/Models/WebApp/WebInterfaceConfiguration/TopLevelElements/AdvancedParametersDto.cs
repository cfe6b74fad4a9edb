/*
 * Reads a list of named advanced parameters into eight typed properties and turns them back into a
 * list. The constructor matches each name exactly and takes the first value. When a name is
 * absent, the property keeps its initializer value; when its value list is null or empty, the
 * matching default is used. It also records every name not flagged NotSupported. GetAllParameters
 * then emits the eight parameters in a fixed order, marking as not supported any name that was
 * missing from the input or came only with the flag set.
 */
using System.Globalization;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Advanced parameters.</summary>
public class AdvancedParametersDto
{
    /// <summary>Encrypt sensitive user input for sign-in page fields.</summary>
    public bool EncryptSensitiveDataEnabled { get; } = true;
    /// <summary>
    /// Each default constant serves twice: as the fallback when a parameter arrives with no values,
    /// and as the default reported by GetAllParameters.
    /// </summary>
    private const bool defaultEncryptSensitiveDataEnabled = true;

    /// <summary>Sign requests to Adaxes service.</summary>
    public bool RequestSigningEnabled { get; } = true;
    private const bool defaultRequestSigningEnabled = true;

    /// <summary>Authentication token lifetime (min).</summary>
    public int AuthTicketLifeTime { get; } = defaultAuthTicketLifeTime;
    private const int defaultAuthTicketLifeTime = 30;

    /// <summary>Session lifetime on the Sign-In page (min).</summary>
    public int SignInSessionLifeTime { get; } = defaultSignInSessionLifeTime;
    private const int defaultSignInSessionLifeTime = 10;

    /// <summary>Allow the Web Interface web site to be embedded in a frame.</summary>
    public bool IFrameEmbeddingAllowed { get; }
    private const bool defaultIFrameEmbeddingAllowed = false;

    /// <summary>Restrict redirection to.</summary>
    public string[] AllowedForRedirectionHosts { get; }
    /// <summary>
    /// Only its first element is reported as the default in GetAllParameters.
    /// </summary>
    private static readonly string[] defaultAllowedForRedirectionHosts = ["*"];

    /// <summary>Display user names using the following properties.</summary>
    public string[] DisplayNameProperties { get; }
    private static readonly string[] defaultDisplayNameProperties = [];

    /// <summary>Use My Properties page as the default one.</summary>
    public bool UseMyPropertiesPageAsDefault { get; }
    private const bool defaultUseMyPropertiesPageAsDefault = false;

    /// <summary>
    /// Holds names from the constructor's input that were not flagged NotSupported;
    /// GetAllParameters uses it to mark the rest. It uses the default case-sensitive string
    /// comparison, like the name matching.
    /// </summary>
    private readonly HashSet<string> supportedParams = [];

    /// <summary>Initializes a new instance of the <see cref="AdvancedParametersDto"/> class.</summary>
    /// <param name="parameters">Advanced parameters list.</param>
    public AdvancedParametersDto(IEnumerable<AdvancedParameterDto> parameters)
    {
        if (parameters == null)
            throw new ArgumentNullException(nameof(parameters));

        var cmp = StringComparer.Ordinal;

        foreach (var parameter in parameters)
        {
            // A duplicate name counts as supported if any of its entries is not flagged; unknown
            // names are recorded too but never emitted.
            if (!parameter.NotSupported)
                supportedParams.Add(parameter.Name);

            // When a name repeats, the later entry's value overwrites the earlier one.
            if (cmp.Equals("Security.EncryptSensitiveDataEnabled", parameter.Name))
            {
                EncryptSensitiveDataEnabled = ExtractValue(
                    parameter, defaultEncryptSensitiveDataEnabled);
            }
            else if (cmp.Equals("Security.RequestSigningEnabled", parameter.Name))
            {
                RequestSigningEnabled = ExtractValue(
                    parameter, defaultRequestSigningEnabled);
            }
            else if (cmp.Equals("Security.AuthTicketLifeTime", parameter.Name))
            {
                AuthTicketLifeTime = ExtractValue(
                    parameter, defaultAuthTicketLifeTime);
            }
            else if (cmp.Equals("Security.SignInSessionLifeTime", parameter.Name))
            {
                SignInSessionLifeTime = ExtractValue(
                    parameter, defaultSignInSessionLifeTime);
            }
            else if (cmp.Equals("Security.IFrameEmbeddingAllowed", parameter.Name))
            {
                IFrameEmbeddingAllowed = ExtractValue(
                    parameter, defaultIFrameEmbeddingAllowed);
            }
            else if (cmp.Equals("Security.AllowedForRedirectionHosts", parameter.Name))
            {
                // Without this parameter in the input, the two array properties stay null rather
                // than taking their defaults.
                AllowedForRedirectionHosts = ExtractValue(
                    parameter, defaultAllowedForRedirectionHosts);
            }
            else if (cmp.Equals("Common.DisplayNameProperties", parameter.Name))
            {
                DisplayNameProperties = ExtractValue(
                    parameter, defaultDisplayNameProperties);
            }
            else if (cmp.Equals("Common.UseMyPropertiesPageAsDefault", parameter.Name))
            {
                UseMyPropertiesPageAsDefault = ExtractValue(
                    parameter, defaultUseMyPropertiesPageAsDefault);
            }
        }
    }

    /// <summary>Gets advanced parameters list.</summary>
    /// <returns>Advanced parameters list.</returns>
    public AdvancedParameterDto[] GetAllParameters()
    {
        var parameters = new List<AdvancedParameterDto>();

        AdvancedParameterDto param = CreateParameter(
            "Security.EncryptSensitiveDataEnabled",
            EncryptSensitiveDataEnabled,
            defaultEncryptSensitiveDataEnabled);
        parameters.Add(param);

        param = CreateParameter(
            "Security.RequestSigningEnabled",
            RequestSigningEnabled,
            defaultRequestSigningEnabled);
        parameters.Add(param);

        param = CreateParameter(
            "Security.AuthTicketLifeTime",
            AuthTicketLifeTime,
            defaultAuthTicketLifeTime);
        parameters.Add(param);

        param = CreateParameter(
            "Security.SignInSessionLifeTime",
            SignInSessionLifeTime,
            defaultSignInSessionLifeTime);
        parameters.Add(param);

        param = CreateParameter(
            "Security.IFrameEmbeddingAllowed",
            IFrameEmbeddingAllowed,
            defaultIFrameEmbeddingAllowed);
        parameters.Add(param);

        // Neither array fits the generic overload together with its default, so the object[]
        // overload takes the array itself as the value list; a null array gives null values.
        param = CreateParameter(
            "Security.AllowedForRedirectionHosts",
            AllowedForRedirectionHosts,
            defaultAllowedForRedirectionHosts[0]);
        parameters.Add(param);

        param = CreateParameter(
            "Common.DisplayNameProperties",
            DisplayNameProperties,
            (object)null);
        parameters.Add(param);

        param = CreateParameter(
            "Common.UseMyPropertiesPageAsDefault",
            UseMyPropertiesPageAsDefault,
            defaultUseMyPropertiesPageAsDefault);
        parameters.Add(param);

        return parameters.ToArray();
    }

    /// <summary>
    /// Wraps a scalar such as a bool or int in a one-element object array.
    /// </summary>
    private AdvancedParameterDto CreateParameter<T>(
        string name, T value, T defaultValue)
    {
        return CreateParameter(
            name, [value], defaultValue);
    }

    private AdvancedParameterDto CreateParameter(string name, object[] values, object defaultValue)
    {
        // For example, if the input had no Security.RequestSigningEnabled entry, that parameter
        // comes out with the value true, the default true and notSupported set.
        var notSupported = !supportedParams.Contains(name);

        return new AdvancedParameterDto(name, values, defaultValue, notSupported);
    }

    private static T ExtractValue<T>(AdvancedParameterDto parameter, T defaultValue)
    {
        if (parameter.Values == null || parameter.Values.Length == 0)
        {
            return defaultValue;
        }

        // Unboxes the first value, so it must already be of type T, for example a boxed bool for
        // the bool properties.
        return (T)parameter.Values[0];
    }

    private static int ExtractValue(AdvancedParameterDto parameter, int defaultValue)
    {
        if (parameter.Values == null || parameter.Values.Length == 0)
        {
            return defaultValue;
        }

        // Convert.ToInt32 with the invariant culture accepts any convertible first value, for
        // example the string "45" or a boxed long 45, giving 45.
        return Convert.ToInt32(parameter.Values[0], CultureInfo.InvariantCulture);
    }

    private static string[] ExtractValue(AdvancedParameterDto parameter, string[] defaultValue)
    {
        if (parameter.Values == null || parameter.Values.Length == 0)
        {
            return defaultValue;
        }

        // Casts every value, not just the first, to string; a non-string element throws
        // InvalidCastException.
        return Array.ConvertAll(parameter.Values, item => (string)item);
    }
}
