using System.Configuration;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    ///   Provides values that specify the type of the object type icon in some sense.<br />
    ///   <seealso cref="ConfigurationValidatorAttribute" />
    ///   <seealso cref="PropertyInfo.GetValue(object, object[])" />
    ///   <seealso cref="PropertyInfo.SetValue(object, object, object[])" />
    /// </summary>
    public enum ObjectTypeIconType
    {
        /// <summary>
        ///   Specifies a small normal object type icon.
        /// </summary>
        Small = 0,

        /// <summary>
        ///   Specifies a small busy object type icon.
        /// </summary>
        SmallBusy = 1,

        /// <summary>
        ///   Specifies a small disabled object type icon.
        /// </summary>
        SmallDisabled = 2,

        /// <summary>
        ///   Specifies a big normal object type icon.
        /// </summary>
        Big = 3,

        /// <summary>
        ///   Specifies a big disabled object type icon.
        /// </summary>
        BigDisabled = 4,

        /// <summary>
        ///   Specifies a big create object type icon.
        /// </summary>
        Create = 5
    }
}
