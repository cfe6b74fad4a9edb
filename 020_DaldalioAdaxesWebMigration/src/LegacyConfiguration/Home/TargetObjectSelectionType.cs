using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home
{
    /// <summary>
    ///   Defines how an operational section gets the target object.
    /// </summary>
    /// <remarks>
    ///   This enum is shared between WebUI and web configuration.
    /// </remarks>
    /// <seealso cref="ConfigurationValidatorAttribute" />
    public enum TargetObjectSelectionType
    {
        /// <summary>
        ///   The user select the target object in the pop-up window.
        /// </summary>
        AllowUserSelectObject = 0,

        /// <summary>
        ///   The target object is the object, belonging to the current user.
        /// </summary>
        SelectSelf = 1,

        /// <summary>
        ///   Specifies that a specified target object should be used for the operation.
        /// </summary>
        SelectSpecificObject = 2
    }
}
