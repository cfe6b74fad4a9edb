using System.Configuration;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    ///   Provides values that specify the noise drawing level for CAPTCHA.<br />
    ///   <seealso cref="ConfigurationValidatorAttribute" />
    ///   <seealso cref="PropertyInfo.SetValue(object, object, object[])" />
    ///   <seealso cref="PropertyInfo.GetValue(object, object[])" />
    /// </summary>
    /// <remarks>
    ///   This enum is shared between WebUI and web configuration.
    /// </remarks>
    public enum NoiseLevel
    {
        /// <summary>
        ///   Specifies that no noise should be drawn on CAPTCHA.
        /// </summary>
        None = 0,

        /// <summary>
        ///   Specifies that a low level of noise should be drawn on CAPTCHA.
        /// </summary>
        Low = 1,

        /// <summary>
        ///   Specifies that a medium level of noise should be drawn on CAPTCHA.
        /// </summary>
        Medium = 2,

        /// <summary>
        ///   Specifies that a high level of noise should be drawn on CAPTCHA.
        /// </summary>
        High = 3
    }
}
