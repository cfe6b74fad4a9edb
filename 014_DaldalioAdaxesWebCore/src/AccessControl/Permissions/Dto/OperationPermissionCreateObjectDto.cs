using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Dto
{
    public class OperationPermissionCreateObjectDto : OperationPermissionDto
    {
        /// <summary>
        /// Types of object that user can create list of names (like User, Computer e.t.c)
        /// </summary>
        public string[] ObjectTypes { get; }

        /// <summary>
        /// Create operation permission with data
        /// </summary>
        /// <param name="objectTypes">array of object types which can be created</param>
        public OperationPermissionCreateObjectDto(string[] objectTypes)
            : base("create")
        {
            // A null list is rejected, but an empty array is accepted as is and kept by reference.
            ExceptionHelper.ThrowIfNull(objectTypes, nameof(objectTypes));

            ObjectTypes = objectTypes;
        }
    }
}
