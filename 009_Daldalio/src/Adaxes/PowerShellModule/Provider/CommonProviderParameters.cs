/*
 * Holds the dynamic FormatType parameter; BaseProvider reads it to choose the path format and
 * seeds it from the drive by default.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    internal class CommonProviderParameters
    {
        #region Constructors
        public CommonProviderParameters()
        {
        }
        #endregion

        #region Dynamic parameters
        private PathFormat formatType;

        [Parameter]
        public PathFormat FormatType
        {
            get { return formatType; }
            set { formatType = value; }
        }
        #endregion
    }
}
