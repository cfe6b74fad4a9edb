using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// This interface provides access to common functions for all parameters.
    /// </summary>
    [ComVisible(true),
    Guid("B57B02B2-E2F6-485F-806D-0485379C0CD3"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmParameter
    {
        /// <summary>
        /// Gets or sets the parameter ID.
        /// </summary>
        /// <returns>Unique identifier of a parameter.</returns>
        string ID { get; set; }

        /// <summary>
        /// Gets the type of a parameter.
        /// </summary>
        ADM_PARAMETERTYPE_ENUM Type { get; }

        /// <summary>
        /// Gets or sets name of a parameter.
        /// </summary>
        /// <returns>A string displaying the name of a parameter.</returns>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets display name of a parameter.
        /// </summary>
        /// <returns>The display name of a parameter as a string. The property can contain variable substitutions from Web-interface and reporting end-points.</returns>
        string DisplayName { get; set; }

        /// <summary>
        /// Gets the raw display name of a parameter.
        /// </summary>
        /// <returns>The raw display name of a parameter as a string. The property will not contain any variable substitutions.</returns>
        string RawDisplayName { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter is displayed in Web-interface or activation lists.
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// Gets or sets the default value of a parameter.
        /// </summary>
        /// <returns>Default value of a parameter.</returns>
        object DefaultValue { get; set; }

        /// <summary>
        /// Gets or sets the hint text that appears below a parameter box in a dialog box that appears while the user selects or changes the parameter value.
        /// </summary>
        /// <returns>A string with hint text.</returns>
        string Hint { get; set; }
        
        /// <summary>
        /// Gets or sets the help text that applies to the parameter and is accessible through the help system.
        /// </summary>
        /// <returns>The help text of a parameter as a string.</returns>
        string HelpText { get; set; }
        
        /// <summary>
        /// Converts a parameter value to a string for the given target.
        /// </summary>
        /// <param name="valueArg">The value of a parameter.</param>
        /// <param name="valueTargetArg">The target the string is meant for.</param>
        /// <returns>A string value for the given value of the parameter.</returns>
        string ValueToString(object valueArg, ADM_VALUETARGET_ENUM valueTargetArg);
    }
}
