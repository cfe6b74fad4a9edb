using System;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors
{
    /// <summary>
    /// Information about forest.
    /// </summary>
    [CLSCompliant(false)]
    internal class ForestDirectoryInfo
    {
        /// <summary>
        /// The name is stored unchecked and cannot change afterwards.
        /// </summary>
        public ForestDirectoryInfo(string forestName)
        {
            this.forestName = forestName;
        }

        /// <summary>
        /// The Active Directory forest name of domain.
        /// </summary>
        public string ForestName
        {
            get { return forestName; }
        }
        private readonly string forestName;
    }
}
