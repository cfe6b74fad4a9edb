using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.App.Directory.Dto
{
    /// <summary>
    /// DTO for copying directory object data.
    /// </summary>
    public class CopyObjectDataDto<T>
    {
        /// <summary>
        /// Gets or sets copied data.
        /// Should be specified if <see cref="CopyFrom"/> is null.
        /// </summary>
        public T Data { get; set; }
        /// <summary>
        /// Gets or sets object to copy data from.
        /// Should be specified if <see cref="Data"/> is null.
        /// </summary>
        public DirectoryObjectKey CopyFrom { get; set; }
    }
}
