using System.Configuration;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home
{
    /// <summary>
    ///   Provides values that specify the content type to display in the Active Directory panel on the Home page.<br />
    ///   <seealso cref="ConfigurationValidatorAttribute" />
    ///   <seealso cref="PropertyInfo.GetValue(object, object[])" />
    ///   <seealso cref="PropertyInfo.SetValue(object, object, object[])" />
    /// </summary>
    public enum ActiveDirectoryPanelContentType
    {
        /// <summary>
        ///   Specifies that the list of managed Active Directory domains should be displayed in the Active Directory panel on the Home page.
        /// </summary>
        ActiveDirectoryDomains = 0,

        /// <summary>
        ///   Specifies that the list of custom directory objects should be displayed in the Active Directory panel on the Home page.
        /// </summary>
        CustomDirectoryObjects = 1
    }
}
