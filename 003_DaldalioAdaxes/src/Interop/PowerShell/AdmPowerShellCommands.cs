/*
 * Collects the PowerShell commands visible in a runspace into a list of AdmPowerShellCmdletInfo
 * entries. COM-facing callers read the list by index, and XmlSerializer writes it as a "commands"
 * root with one "c" element per entry. AddCommands turns raw PSObject results into entries,
 * keeping one entry per name regardless of case, and then attaches each alias to the command it
 * resolves to. The other internal members append or merge into the same list, and only AddCommand
 * can skip an entry whose name is already present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Interop.PowerShell
{
    [Serializable]
    [XmlRootAttribute("commands", Namespace = "")]
    public sealed class AdmPowerShellCommands : IAdmPowerShellCommands
    {
        #region IAdmPowerShellCommands Members

        public int CmdletCount
        {
            get { return cmdlets.Count; }
        }

        /// <summary>
        /// Indexes straight into the list, so an index outside 0..CmdletCount-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IAdmPowerShellCmdletInfo GetCmdletInfo(int indexArg)
        {
            return cmdlets[indexArg];
        }

        #endregion

        /// <summary>
        /// The property has only a getter, so XmlSerializer fills it by adding to the list the
        /// constructor already created; the field must never be left null.
        /// </summary>
        [XmlElement("c")]
        public List<AdmPowerShellCmdletInfo> Cmdlets
        {
            get { return cmdlets; }
        }

        #region constructors

        public AdmPowerShellCommands()
        {
            cmdlets = new List<AdmPowerShellCmdletInfo>();
        }

        public AdmPowerShellCommands(int capacity)
        {
            cmdlets = new List<AdmPowerShellCmdletInfo>(capacity);
        }
        #endregion

        #region internal members

        /// <summary>
        /// Sorts each object by its wrapped type: public cmdlets and functions become entries,
        /// aliases go into a separate map, and anything else is passed over. An exception from one
        /// object is swallowed so the rest still load. Entries are keyed by name regardless of
        /// case, so a later object replaces an earlier one: a function "get-foo" followed by a
        /// cmdlet "Get-Foo" leaves only the cmdlet.
        /// </summary>
        internal void AddCommands(IEnumerable psObjects)
        {
            if (psObjects == null)
            {
                throw new ArgumentNullException("psObjects");
            }

            Dictionary<string, AdmPowerShellCmdletInfo> cmdletsToReturn =
                new Dictionary<string, AdmPowerShellCmdletInfo>(StringComparer.OrdinalIgnoreCase);

            // Keyed by alias name, with the command it stands for as the value; a later alias of
            // the same name replaces the earlier definition.
            Dictionary<string, string> commandToAlias =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (PSObject psObject in psObjects)
            {
                try
                {
                    CmdletInfo cmdletInfo = psObject.ImmediateBaseObject as CmdletInfo;

                    if (cmdletInfo != null)
                    {
                        // add any command if it can be accessed from within current scope and is visible
                        if (cmdletInfo.Visibility == SessionStateEntryVisibility.Public)
                        {
                            AdmPowerShellCmdletInfo admPowerShellCmdletInfo = new AdmPowerShellCmdletInfo(cmdletInfo);
                            if (cmdletsToReturn.ContainsKey(admPowerShellCmdletInfo.Name))
                            {
                                // overwrite commands loaded from modules by the session itself
                                cmdletsToReturn.Remove(admPowerShellCmdletInfo.Name);
                            }
                            cmdletsToReturn[admPowerShellCmdletInfo.Name] = admPowerShellCmdletInfo;
                        }
                        // Once the object is known to be a cmdlet, even a non-public one, this
                        // skips the function and alias checks.
                        continue;
                    }

                    FunctionInfo functionInfo = psObject.ImmediateBaseObject as FunctionInfo;

                    if (functionInfo != null)
                    {
                        // add any function if it can be accessed from within current scope and is visible
                        if (functionInfo.Visibility == SessionStateEntryVisibility.Public)
                        {
                            AdmPowerShellCmdletInfo admPowerShellCmdletInfo = new AdmPowerShellCmdletInfo(functionInfo);
                            if (cmdletsToReturn.ContainsKey(admPowerShellCmdletInfo.Name))
                            {
                                // overwrite commands loaded from modules by the session itself
                                cmdletsToReturn.Remove(admPowerShellCmdletInfo.Name);
                            }
                            cmdletsToReturn[admPowerShellCmdletInfo.Name] = admPowerShellCmdletInfo;
                        }
                        continue;
                    }

                    AliasInfo aliasInfo = psObject.ImmediateBaseObject as AliasInfo;

                    if (aliasInfo != null)
                    {
                        // Aliases with no name or no target are dropped, since they could not be
                        // matched to any command.
                        if (String.IsNullOrEmpty(aliasInfo.Name) ||
                            String.IsNullOrEmpty(aliasInfo.Definition))
                        {
                            continue;
                        }

                        if (commandToAlias.ContainsKey(aliasInfo.Name))
                        {
                            commandToAlias.Remove(aliasInfo.Name);
                        }

                        commandToAlias[aliasInfo.Name] = aliasInfo.Definition;
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }

            // when finished iterating through the loop we have gathered all commands available in this runspace

            // now need to apply aliases to commands added:
            // a simple cmdlet name (like 'Get-AC') can be used instead of cmdlet's full name (like 'Get-AdmComputer')
            // in Adaxes scripts, this way a cmdlet with a simple name will be recognized by Adaxes just like
            // a cmdlet with a full name.
            foreach (KeyValuePair<string, string> item in commandToAlias)
            {
                string commandName = item.Value;
                string alias = item.Key;

                // An alias whose target is not among the collected public cmdlets and functions is
                // dropped. Because the lookup ignores case, alias "gf" defined as "GET-FOO" still
                // lands on the entry named "Get-Foo".
                if (cmdletsToReturn.ContainsKey(commandName))
                {
                    cmdletsToReturn[commandName].AddAlias(alias);
                }
            }

            // New entries are appended after whatever the list already holds, with no check
            // against names added by earlier calls.
            cmdlets.AddRange(cmdletsToReturn.Values);
        }

        /// <summary>
        /// Appends the other instance's entries in their order, without filtering names already
        /// present.
        /// </summary>
        internal void AddCommands(AdmPowerShellCommands commands)
        {
            if (commands == null)
            {
                throw new ArgumentNullException("commands");
            }

            if (!Daldalio.Adaxes.Utils.CollectionExtensions.IsNullOrEmpty(commands.cmdlets))
            {
                cmdlets.AddRange(commands.cmdlets);
            }
        }

        /// <summary>
        /// With checkDuplicates set, a linear scan compares names regardless of case and drops the
        /// new entry if one matches; otherwise the entry is always appended.
        /// </summary>
        internal void AddCommand(AdmPowerShellCmdletInfo cmdletToAdd, bool checkDuplicates)
        {
            if (checkDuplicates)
            {
                foreach (AdmPowerShellCmdletInfo command in cmdlets)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(command.Name, cmdletToAdd.Name))
                    {
                        return;
                    }
                }
            }

            cmdlets.Add(cmdletToAdd);
        }

        /// <summary>
        /// Here the dictionary maps a command name to one alias, the reverse of the map built in
        /// AddCommands. Each entry whose name is a key gets that alias, matched with whatever
        /// comparer the caller gave the dictionary.
        /// </summary>
        internal void AddAliases(Dictionary<string, string> commandToAlias)
        {
            if (commandToAlias == null)
            {
                return;
            }

            if (cmdlets == null)
            {
                return;
            }

            foreach (AdmPowerShellCmdletInfo cmdlet in cmdlets)
            {
                if (commandToAlias.ContainsKey(cmdlet.Name))
                {
                    cmdlet.AddAlias(commandToAlias[cmdlet.Name]);
                }
            }
        }

        #endregion

        /// <summary>
        /// Created in both constructors and only ever appended to, so existing indexes stay valid
        /// as the list grows.
        /// </summary>
        List<AdmPowerShellCmdletInfo> cmdlets;
    }
}
