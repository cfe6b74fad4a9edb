using System.Configuration;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    ///   Provides values that specify the frequency of prompts for a user for the Primary Security Settings (PSS) choice.<br />
    ///   <seealso cref="ConfigurationValidatorAttribute" />
    ///   <seealso cref="PropertyInfo.GetValue(object, object[])" />
    ///   <seealso cref="PropertyInfo.SetValue(object, object, object[])" />
    /// </summary>
    /// <remarks>
    ///   This enum is shared between WebUI and web configuration.
    /// </remarks>
    public enum UserPssPromptFrequency
    {
        /// <summary>
        ///   Specifies that the user should be prompted for the PSS choice each time he logs on.
        /// </summary>
        EveryTime = 0,

        /// <summary>
        ///   Specifies that the user should be prompted for the PSS choice only at the first time he logs on each day.
        /// </summary>
        OnceADay = 1
    }
}
