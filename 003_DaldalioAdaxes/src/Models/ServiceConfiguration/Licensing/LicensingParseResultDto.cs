using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.Licensing
{
    /// <summary>
    /// Details is null when the file could not be parsed; ExpectedStatus gives the status the file
    /// would produce.
    /// </summary>
    [SuppressMessage("Design", "CA1056: URI - properties are not to be strings", Justification = "Allow client to use relative URLs")]
    public class LicensingParseResultDto
    {
        /// <summary>
        /// Optional licensing details if license file parsed successfully
        /// </summary>
        public LicensingDetailsDto? Details { get; set; }

        /// <summary>
        /// Expected status for provided license file (doesn't require restart), &lt;see cref="LicensingStatusIncompatibleDto"/>, &lt;see cref="LicensingStatusInvalidDto"/> or &lt;see cref="LicensingStatusInstalledDto"/> respectively.
        /// </summary>
        public LicensingStatusDto? ExpectedStatus { get; set; }
    }
}
