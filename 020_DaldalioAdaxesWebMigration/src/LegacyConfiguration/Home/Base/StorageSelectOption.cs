using System.Configuration;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home.Base
{
    /// <summary>
    ///   Provides values that specify options for a Home.Base section storage object.<br />
    ///   <seealso cref="ConfigurationValidatorAttribute" />
    ///   <seealso cref="PropertyInfo.GetValue(object, object[])" />
    ///   <seealso cref="PropertyInfo.SetValue(object, object, object[])" />
    /// </summary>
    public enum StorageSelectOption
    {
        /// <summary>
        ///   Specifies that the storage should be selected automatically.
        /// </summary>
        Auto = 0,

        /// <summary>
        ///   Specifies that the storage should be selected manually and the value provided should be used.
        /// </summary>
        Specified = 1
    }
}
