using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Api;


namespace Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements
{
    /// <summary>
    /// Provides factory method to create instance of <see cref="DirectoryObjectRequirementsDto"/>.
    /// </summary>
    public interface IDirectoryObjectRequirementsFactory
    {
        /// <summary>
        /// Creates instance of <see cref="DirectoryObjectRequirementsDto"/> based
        /// on the request data.
        /// </summary>
        DirectoryObjectRequirementsDto Create(GetDirectoryObjectRequirementsRequest request);
    }
}
