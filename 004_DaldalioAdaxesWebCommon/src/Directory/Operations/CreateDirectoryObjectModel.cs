/*
 * Adds a required object type to the modification data, which turns it into a request to create a
 * new directory object of that type.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    using System.ComponentModel.DataAnnotations;

    using Daldalio.Adaxes.Web.Common.Directory.Office365;

    public class CreateDirectoryObjectModel : ModifyDirectoryObjectModel
    {
        private string objectType;

        public CreateDirectoryObjectModel(DirectoryPropertyModification[] properties, O365AccountPropertiesModification o365, byte[] photo, string objectType)
            : base(properties, o365, photo)
        {
            this.objectType = objectType;
        }

        /// <summary>
        /// Required validation rejects a null or empty type. CreateModelConverter separately
        /// demands that the property appear in the JSON.
        /// </summary>
        [Required]
        public string ObjectType { get { return this.objectType; } }
    }
}
