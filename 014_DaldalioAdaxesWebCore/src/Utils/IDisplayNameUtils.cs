using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Utils
{
    /// <summary>
    /// Represents a utility object which provides methods for calculating
    /// and dealing with display names.
    /// </summary>
    public interface IDisplayNameUtils
    {
        /// <summary>
        /// Converts the distinguished name of a directory object into
        /// a string for display purposes (sometimes referred to as "slash path").
        /// </summary>
        /// <param name="objectDN">DN of the directory object</param>
        /// <param name="includeParentPath">whether to include parent path</param>
        /// <returns>A string having the following format:
        /// "directory_name/domain_name/container1/.../containerN/object_name"
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="objectDN"/> is <see langword="null" /></exception>
        string ToDisplayString(DN objectDN, bool includeParentPath);

        /// <summary>
        /// Gets a display string of a directory object based on its name and parent.
        /// </summary>
        /// <param name="objectKey">A key for the directory object.</param>
        /// <param name="includeParentPath">whether to include parent path</param>
        /// <returns></returns>
        string ToDisplayString(DirectoryObjectKey objectKey, bool includeParentPath);
    }
}
