using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home
{
    /// <summary>
    ///   Provides values that specify the default and the rights of selecting (modifying) a target group for the user during the configuration of a new selfservice account.<br />
    ///   <seealso cref="ConfigurationValidatorAttribute" />
    /// </summary>
    public enum GroupSelectionType
    {
        /// <summary>
        ///   Specifies that the user has the right to select (modify) the target group.
        ///   The value of the target group store name specified in the configuration
        ///   should be used as the default value for the target group selection.
        /// </summary>
        AllowUserSelectGroup = 0,

        /// <summary>
        ///   Specifies that the user has no right to select (modify) the target group.
        ///   The value of the target group store name specified in the configuration
        ///   should be used as the default and fixed value for the target group selection.
        /// </summary>
        ForceUseSpecifiedGroup,

        /// <summary>
        ///   Specifies that the user has no right to select (modify) the target group.
        ///   The value of the user's own group store name should be used as the default
        ///   and fixed value for the target group selection.
        /// </summary>
        SelectSelf,
    }
}
