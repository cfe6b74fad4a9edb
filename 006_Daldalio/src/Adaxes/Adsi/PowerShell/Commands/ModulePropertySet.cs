/*
 * Typed view of a PowerShell module object with four properties: `Name`, `ModuleType`, `Version`
 * and `ExportedFunctions`. The constructor registers each property under its name, and the getters
 * read it back through `GetValueAs`.
 */
using System;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.PowerShell.Commands
{
    internal class ModulePropertySet : PSPropertySet
    {
        public const string NameName = "Name";
        public const string ModuleTypeName = "ModuleType";
        public const string VersionName = "Version";
        public const string ExportedFunctionsName = "ExportedFunctions";

        public ModulePropertySet()
        {
            // `Name` and `Version` are registered with a string and a version converter.
            // `ModuleType` and `ExportedFunctions` are registered without a converter.
            Properties.Add(NameName, new PSProperty(NameName, PrimitivesPSPropertyConverter.StringConverter));
            Properties.Add(ModuleTypeName, new PSProperty(ModuleTypeName));
            Properties.Add(VersionName, new PSProperty(VersionName, PrimitivesPSPropertyConverter.VersionConverter));
            Properties.Add(ExportedFunctionsName, new PSProperty(ExportedFunctionsName));
        }

        public string Name
        {
            get { return Properties[NameName].GetValueAs<string>(); }
        }

        public ModuleType ModuleType
        {
            get
            {
                return Properties[ModuleTypeName].GetValueAs<ModuleType>();
            }
        }

        public Version Version
        {
            get { return Properties[VersionName].GetValueAs<Version>(); }
        }

        /// <summary>
        /// `ExportedFunctions` is read as a plain object, with no conversion to a more specific
        /// type.
        /// </summary>
        public object ExportedFunctions
        {
            get
            {
                return Properties[ExportedFunctionsName].GetValueAs<object>();
            }
        }
    }
}
