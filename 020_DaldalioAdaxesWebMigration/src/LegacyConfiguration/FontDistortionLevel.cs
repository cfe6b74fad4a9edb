using System.Configuration;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    ///   Provides values that specify the font distortion for CAPTCHA.<br />
    ///   <seealso cref="ConfigurationValidatorAttribute" />
    ///   <seealso cref="PropertyInfo.SetValue(object, object, object[])" />
    ///   <seealso cref="PropertyInfo.GetValue(object, object[])" />
    /// </summary>
    /// <remarks>
    ///   This enum is shared between WebUI and web configuration.
    /// </remarks>
    public enum FontDistortionLevel
    {
        /// <summary>
        ///   Specifies that no font distortion should be performed.
        /// </summary>
        None = 0,

        /// <summary>
        ///   Specifies that a low level of font distortion should be performed.
        /// </summary>
        Low = 1,

        /// <summary>
        ///   Specifies that a medium level of font distortion should be performed.
        /// </summary>
        Medium = 2,

        /// <summary>
        ///   Specifies that a high level of font distortion should be performed.
        /// </summary>
        High = 3
    }
}
