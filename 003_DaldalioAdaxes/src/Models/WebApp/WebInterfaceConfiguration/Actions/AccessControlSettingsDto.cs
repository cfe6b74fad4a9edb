using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
    /// <summary>
    /// Represents DTO object for AccessControlSettings type.
    /// </summary>
    public class AccessControlSettingsDto
    {
        /// <summary>
        /// Gets or sets type of access control.
        /// </summary>
        public AccessControlType Type { get; set; }

        /// <summary>
        /// Gets or sets array of directory objects which access is allowed.
        /// </summary>
        public DirectoryObjectReferenceDto[] AllowedSpecificItems { get; set; }

        /// <summary>
        /// Gets or sets array of directory objects which access is denied.
        /// </summary>
        public DirectoryObjectReferenceDto[] DeniedSpecificItems { get; set; }
    }

    /// <summary>
    /// Specifies the type of Access control setting.
    /// </summary>
    public enum AccessControlType
    {
        /// <summary>
        /// Specifies that access to the page is allowed for everyone.
        /// </summary>
        AllowAll,

        /// <summary>
        /// Specifies that access to the page is only allowed for the selected directory objects.
        /// </summary>
        AllowSpecific,

        /// <summary>
        /// Specifies that access to the page is denied for the selected objects and is allowed for all other.
        /// </summary>
        DenySpecific
    };
}
