using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.App.Directory.Dto
{
    /// <summary>
    /// Represents properties are used to create a new directory object.
    /// </summary>
    public class NewDirectoryObjectInfoDto
    {
        /// <summary>
        /// Gets or sets the type of the object.
        /// </summary>
        [Required]
        public string ObjectType { get; set; }
        /// <summary>
        /// Gets or sets the location in the directory service directory information tree where the object must reside.
        /// </summary>
        [Required]
        public DirectoryObjectKey CreateIn { get; set; }
        /// <summary>
        /// Gets or sets properties of the new object.
        /// </summary>
        public DirectoryPropertyModificationDto[] Properties { get; set; }
    }
}
