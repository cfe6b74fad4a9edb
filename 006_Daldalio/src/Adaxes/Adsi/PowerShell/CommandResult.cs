/*
 * Represents one output object of Get-Command as a property set with three string properties,
 * Name, CommandType and Source. GetPowerShellCommand creates it through the parameterless
 * constructor and calls LoadFromPSObject on it, and each getter reads its stored value back as a
 * string.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.PowerShell
{
    internal class CommandResult : PSPropertySet
    {
        private static string NameParam = "Name";
        private static string CommandTypeName = "CommandType";
        private static string SourceName = "Source";

        public CommandResult()
        {
            Properties.Add(NameParam, new PSProperty(NameParam, PrimitivesPSPropertyConverter.StringConverter));
            Properties.Add(CommandTypeName, new PSProperty(CommandTypeName, PrimitivesPSPropertyConverter.StringConverter));
            Properties.Add(SourceName, new PSProperty(SourceName, PrimitivesPSPropertyConverter.StringConverter));
        }

        public string Name
        {
            get { return Properties[NameParam].GetValueAs<string>(); }
        }

        public string CommandType
        {
            get { return Properties[CommandTypeName].GetValueAs<string>(); }
        }

        public string Source
        {
            get { return Properties[SourceName].GetValueAs<string>(); }
        }
    }
}
