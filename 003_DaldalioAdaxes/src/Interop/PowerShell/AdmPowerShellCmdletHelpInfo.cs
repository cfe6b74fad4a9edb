using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Interop.PowerShell
{
    /// <summary>
    /// Help of one PowerShell command. The parameter descriptions come in as a table of parameter
    /// name to description and are kept as two parallel arrays, so the object serializes to XML
    /// as an element of AdmPowerShellCommandsHelp.
    /// </summary>
    [Serializable]
    public sealed class AdmPowerShellCmdletHelpInfo : IAdmPowerShellCmdletHelpInfo
    {
        public AdmPowerShellCmdletHelpInfo()
        {
        }

        public AdmPowerShellCmdletHelpInfo(string name, string synopsis, Hashtable parametersHelp)
        {
            this.Name = name;
            this.Synopsis = synopsis;

            var names = new List<string>();
            var descriptions = new List<string>();
            if (parametersHelp != null)
            {
                foreach (DictionaryEntry entry in parametersHelp)
                {
                    names.Add(Convert.ToString(entry.Key));
                    descriptions.Add(Convert.ToString(entry.Value));
                }
            }
            this.ParameterNames = names.ToArray();
            this.ParameterDescriptions = descriptions.ToArray();
        }

        [XmlAttribute("n")]
        public string Name { get; set; }

        [XmlElement("s")]
        public string Synopsis { get; set; }

        [XmlElement("pn")]
        public string[] ParameterNames { get; set; }

        [XmlElement("pd")]
        public string[] ParameterDescriptions { get; set; }
    }
}
