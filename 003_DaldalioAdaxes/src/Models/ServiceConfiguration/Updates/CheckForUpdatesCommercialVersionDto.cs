namespace Daldalio.Adaxes.Models.ServiceConfiguration.Updates
{
    /// <summary>
    /// Commercial version.
    /// </summary>
    public class CheckForUpdatesCommercialVersionDto
    {
        /// <summary>
        /// Commercial version name, e.g. 'Adaxes for 365'
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// Commercial version update number, e.g. 2
        /// </summary>
        public int? UpdateNumber { get; set; }
    }
}
