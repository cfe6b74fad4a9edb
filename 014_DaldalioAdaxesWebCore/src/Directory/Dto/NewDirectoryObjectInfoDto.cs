/*
 * Describes a new directory object to create: a required object type and CreateIn key, plus
 * optional property modifications and optional copy options.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    public class NewDirectoryObjectInfoDto
    {
        [Required]
        public string ObjectType { get; set; }

        [Required]
        public DirectoryObjectKey CreateIn { get; set; }

        public DirectoryPropertyModificationDto[] Properties { get; set; }

        public CopyObjectOptionsDto CopyOptions { get; set; }
    }
}
