using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Interop.PowerShell
{
    /// <summary>
    /// One parameter of a PowerShell command: its name and the name of its type.
    /// </summary>
    [Serializable]
    public sealed class AdmPowerShellCmdletParameter
    {
        [XmlAttribute("n")]
        public string Name { get; set; }

        [XmlAttribute("t")]
        public string Type { get; set; }
    }
}
