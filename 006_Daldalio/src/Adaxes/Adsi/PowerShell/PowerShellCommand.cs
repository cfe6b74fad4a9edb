/*
 * Base for commands run through PowerShell. A subclass names the cmdlet, adds its parameters and
 * handles the output in ProcessResult, while ToPSCommand assembles the name and parameters into a
 * PSCommand. ToString renders that same PSCommand as a readable command line. Warnings are
 * gathered in one list that is exposed both directly and through the trace warning interface.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.PowerShell
{
    internal abstract class PowerShellCommand : IPowerShellCommand, ITraceWarningProvider
    {
        /// <summary>
        /// Shared by Warnings, which callers can add to, and by GetWarnings, which returns the same
        /// list.
        /// </summary>
        private readonly List<string> warnings = new List<string>();

        public abstract string Name { get; }
        public abstract void ProcessResult(IList<PSObject> results);
        protected abstract void AddPSCommandParameters(PSCommand psCommand);

        public List<string> Warnings
        {
            get { return warnings; }
        }

        /// <summary>
        /// Each call builds a new PSCommand: the command from Name comes first, then the parameters
        /// added by the subclass.
        /// </summary>
        public PSCommand ToPSCommand()
        {
            var psCommand = new PSCommand();
            psCommand.AddCommand(Name);
            AddPSCommandParameters(psCommand);
            return psCommand;
        }

        public IEnumerable<string> GetWarnings()
        {
            return warnings;
        }

        /// <summary>
        /// For example, a GetCommand with CmdletName X, Module null and Params { a, b } renders as
        /// Get-Command -Name "X" -Module -ParameterName "a","b". A null value leaves only the
        /// parameter name.
        /// </summary>
        public override string ToString()
        {
            var psCommand = this.ToPSCommand();
            // Falls back to the bare name when the subclass added further commands.
            if (psCommand.Commands.Count != 1)
            {
                return Name;
            }
            var sb = new StringBuilder();
            var commandToRun = psCommand.Commands[0];
            sb.Append(commandToRun.CommandText);
            foreach (var param in commandToRun.Parameters)
            {
                AddParameterToDisplayString(sb, param);
            }
            return sb.ToString();
        }

        protected virtual void AddParameterToDisplayString(StringBuilder builder, CommandParameter commandParameter)
        {
            if (!string.IsNullOrEmpty(commandParameter.Name))
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, " -{0}", commandParameter.Name);
            }
            if (commandParameter.Value != null)
            {
                builder.Append(" ");

                builder.Append(FormatValue(commandParameter.Value));
            }
        }

        /// <summary>
        /// Each array element is put in double quotes and the elements are joined by commas without
        /// spaces. Any other value is quoted as a whole.
        /// </summary>
        private static string FormatValue(object value)
        {
            var arr = value as Array;
            if (arr != null)
            {
                var builder = new StringBuilder();
                foreach (var i in arr)
                {
                    if (builder.Length > 0)
                    {
                        builder.Append(",");
                    }
                    builder.AppendFormat(CultureInfo.InvariantCulture, "\"{0}\"", i);
                }
                return builder.ToString();
            }

            return string.Format(CultureInfo.InvariantCulture, "\"{0}\"", value);
        }
    }
}
