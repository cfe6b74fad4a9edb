using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Interop.PowerShell
{
    /// <summary>
    /// The parameters of a PowerShell command, written as one "p" element per parameter.
    /// </summary>
    [Serializable]
    public sealed class AdmPowerShellCmdletParameters
    {
        /// <summary>
        /// Getter only: XmlSerializer and collection initializers fill the list through it.
        /// </summary>
        [XmlElement("p")]
        public List<AdmPowerShellCmdletParameter> Parameters
        {
            get { return parameters; }
        }

        private readonly List<AdmPowerShellCmdletParameter> parameters = new List<AdmPowerShellCmdletParameter>();
    }
}
