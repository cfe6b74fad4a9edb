using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Interop.PowerShell
{
    /// <summary>
    /// A PowerShell command (cmdlet or function) as the script editors show it: name, syntax,
    /// parameters and aliases. Serializable to XML as an element of AdmPowerShellCommands.
    /// </summary>
    [Serializable]
    public sealed class AdmPowerShellCmdletInfo : IAdmPowerShellCmdletInfo
    {
        public AdmPowerShellCmdletInfo()
        {
        }

        /// <summary>
        /// Takes the name, the syntax and the parameters of a cmdlet or function.
        /// </summary>
        public AdmPowerShellCmdletInfo(CommandInfo commandInfo)
        {
            if (commandInfo == null)
            {
                throw new ArgumentNullException("commandInfo");
            }

            this.Name = commandInfo.Name;
            this.Definition = commandInfo.Definition;
            this.ParametersXml = new AdmPowerShellCmdletParameters();
            if (commandInfo.Parameters != null)
            {
                foreach (ParameterMetadata parameter in commandInfo.Parameters.Values)
                {
                    this.ParametersXml.Parameters.Add(new AdmPowerShellCmdletParameter
                    {
                        Name = parameter.Name,
                        Type = parameter.ParameterType == null ? null : parameter.ParameterType.Name
                    });
                }
            }
        }

        [XmlAttribute("n")]
        public string Name { get; set; }

        [XmlElement("d")]
        public string Definition { get; set; }

        [XmlElement("ps")]
        public AdmPowerShellCmdletParameters ParametersXml { get; set; }

        [XmlElement("a")]
        public string[] Aliases
        {
            get { return aliases.ToArray(); }
            set
            {
                aliases.Clear();
                if (value != null)
                {
                    aliases.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Adds an alias unless the command has it already (names compared ignoring case).
        /// </summary>
        public void AddAlias(string alias)
        {
            if (string.IsNullOrEmpty(alias))
            {
                return;
            }

            foreach (string existing in aliases)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(existing, alias))
                {
                    return;
                }
            }

            aliases.Add(alias);
        }

        private readonly List<string> aliases = new List<string>();
    }
}
