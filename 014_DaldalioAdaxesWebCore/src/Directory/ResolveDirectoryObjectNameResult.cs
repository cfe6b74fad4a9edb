/*
 * The outcome of resolving a name to a directory object, in one of two shapes. A single match
 * carries the object and an out-of-scope flag. An ambiguous name carries the display name and the
 * matching objects. Members that are null are left out of the JSON, but OutOfScope is always
 * written.
 */
using Daldalio.Adaxes.Models.Directory;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public class ResolveDirectoryObjectNameResult
    {
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string DisplayName { get; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public DirectoryObjectDto DirectoryObject { get; }

        public bool OutOfScope { get; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public DirectoryObjectDto[] DuplicateObjects { get; }

        public ResolveDirectoryObjectNameResult(DirectoryObjectDto directoryObject, bool outOfScope)
        {
            // A resolved result requires its object. The ambiguous-name constructor checks neither
            // of its arguments.
            ExceptionHelper.ThrowIfNull(directoryObject);
            DirectoryObject = directoryObject;
            OutOfScope = outOfScope;
        }

        public ResolveDirectoryObjectNameResult(string displayName, DirectoryObjectDto[] duplicateObjects)
        {
            DisplayName = displayName;
            DuplicateObjects = duplicateObjects;
        }
    }
}
