using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema
{
    /// <summary>
    /// Used to transfer directory property alias over web.
    /// </summary>
    public class DirectoryPropertyAliasDto
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the directory.
        /// </summary>
        /// <value>
        /// The type of the directory.
        /// </value>
        public DirectoryTypes DirectoryType { get; set; }

        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        /// <value>
        /// The attributes.
        /// </value>
        public string[] Attributes { get; set; }
    }
}
