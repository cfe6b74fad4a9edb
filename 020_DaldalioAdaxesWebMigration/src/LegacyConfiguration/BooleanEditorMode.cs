using System.ComponentModel;
using System.Configuration;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    ///   Provides values that specify the HTML element that is used in the UI for editing a <see cref="bool"/> value.
    ///   <seealso cref="BooleanConverter"/>
    ///   <seealso cref="TypeConverterAttribute"/>
    ///   <seealso cref="ConfigurationValidatorAttribute"/>
    ///   <seealso cref="PropertyInfo.GetValue(object, object[])"/>
    ///   <seealso cref="PropertyInfo.SetValue(object, object, object[])"/>
    /// </summary>
    public enum BooleanEditorMode
    {
        /// <summary>
        ///   Specifies that a drop down list should be used for editing the value.
        /// </summary>
        DropDown = 1,

        /// <summary>
        ///   Specifies that a simple HTML checkbox should be used for editing the value.
        /// </summary>
        SimpleCheckbox = 2,

        /// <summary>
        ///   Specifies that a tristate (Yes/No/Inherit) HTML checkbox should be used for editing the value.
        /// </summary>
        TristateCheckbox = 3
    }
}
