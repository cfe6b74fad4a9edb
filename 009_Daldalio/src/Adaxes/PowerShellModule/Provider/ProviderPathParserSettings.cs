using System;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    /// <summary>
    /// Represents provider path parser settings.
    /// </summary>
    internal class ProviderPathParserSettings
    {
        private readonly PathFormat format;
        private readonly IAdmDriveInfo driveInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderPathParserSettings"/> class using
        /// the specified drive information and path format.
        /// </summary>
        /// <param name="format">The path format.</param>
        /// <param name="driveInfo">The drive information.</param>
        public ProviderPathParserSettings(PathFormat format, IAdmDriveInfo driveInfo)
        {
            // The format needs no check because any non-X500 value selects the canonical parser.
            if (driveInfo == null)
            {
                throw new ArgumentNullException("driveInfo");
            }

            this.format = format;
            this.driveInfo = driveInfo;
        }

        /// <summary>
        /// Gets the format of Adaxes provider path.
        /// </summary>
        /// <value>
        /// The format of Adaxes provider path.
        /// </value>
        public PathFormat Format
        {
            get { return this.format; }
        }

        /// <summary>
        /// Gets the information about the Adaxes provider drive.
        /// </summary>
        /// <value>
        /// The Adaxes provider drive.
        /// </value>
        public IAdmDriveInfo DriveInfo
        {
            get { return this.driveInfo; }
        }
    }
}
