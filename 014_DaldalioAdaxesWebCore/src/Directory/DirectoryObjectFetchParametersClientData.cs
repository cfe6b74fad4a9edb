namespace Daldalio.Adaxes.Web.Core.Directory
{
    public class DirectoryObjectFetchParametersClientData
    {
        /// <summary>
        /// Accepts a comma-separated string or an array of property names.
        /// </summary>
        public CommaSeparatedStringCollection Properties { get; set; }

        /// <summary>
        /// Gets a value indicating whether the thumbnail photo should be loaded.
        /// </summary>
        public bool ThumbnailPhoto { get; set; }
    }
}
