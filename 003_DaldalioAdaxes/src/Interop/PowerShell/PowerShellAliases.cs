/*
 * Turns shell alias objects into a flat list of alias/command pairs that XmlSerializer can write
 * and read back. The internal constructor accepts either one object or a collection, wraps a lone
 * value so one loop handles both, and keeps only aliases with a non-empty name and definition.
 * Each kept alias becomes a PowerShellAliasInfo that stores Name as Alias and Definition as
 * Command.
 */
namespace Daldalio.Adaxes.Interop.PowerShell
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("aliases", Namespace = "")]
    public sealed class PowerShellAliases
    {
        private List<PowerShellAliasInfo> aliases = new List<PowerShellAliasInfo>();

        /// <summary>
        /// XmlSerializer uses this parameterless constructor to create an empty instance before
        /// filling the list.
        /// </summary>
        public PowerShellAliases()
        {
        }

        internal PowerShellAliases(object psAliasesObject)
        {
            // A null input leaves the list empty instead of failing.
            if (psAliasesObject == null)
            {
                return;
            }

            IEnumerable aliasesCollection = psAliasesObject as IEnumerable;
            if (aliasesCollection == null)
            {
                // A value that is not already a PSObject is wrapped, so the loop can read
                // ImmediateBaseObject from it.
                object port = psAliasesObject is PSObject
                    ? psAliasesObject
                    : new PSObject(psAliasesObject);
                aliasesCollection = new object[] { port };
            }

            foreach (PSObject wrappedObject in aliasesCollection)
            {
                // An exception from one entry skips only that entry, and the remaining aliases are
                // still added.
                try
                {
                    AliasInfo aliasInfo = wrappedObject.ImmediateBaseObject as AliasInfo;
                    if (aliasInfo == null)
                    {
                        continue;
                    }

                    // Entries without a name or definition are dropped, so every stored pair has
                    // both attributes set.
                    if (string.IsNullOrEmpty(aliasInfo.Name)
                        || string.IsNullOrEmpty(aliasInfo.Definition))
                    {
                        continue;
                    }

                    aliases.Add(new PowerShellAliasInfo(aliasInfo));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// With no setter, XmlSerializer adds items to the returned list while reading, so the
        /// field must stay non-null.
        /// </summary>
        [XmlElement("ai")]
        public List<PowerShellAliasInfo> Aliases
        {
            get { return aliases; }
        }
    }

    [Serializable]
    [XmlRoot("a", Namespace = "")]
    public sealed class PowerShellAliasInfo
    {
        private string alias;
        private string command;

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerShellAliasInfo"/> class.
        /// </summary>
        internal PowerShellAliasInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerShellAliasInfo"/> class.
        /// </summary>
        /// <param name="aliasInfo">an instance of the <see cref="AliasInfo"/> to import alias and
        /// command from</param>
        internal PowerShellAliasInfo(AliasInfo aliasInfo)
        {
            if (aliasInfo == null)
            {
                throw new ArgumentNullException("aliasInfo");
            }

            alias = aliasInfo.Name;
            command = aliasInfo.Definition;
        }

        #region Properties

        /// <summary>
        /// Gets or sets cmdlet alias value.
        /// </summary>
        [XmlAttribute("a")]
        public string Alias
        {
            get { return alias; }
            set { alias = value; }
        }

        /// <summary>
        /// Gets or sets alias correlated cmdlet or command name.
        /// </summary>
        [XmlAttribute("c")]
        public string Command
        {
            get { return command; }
            set { command = value; }
        }

        #endregion
    }
}
