/*
 * Typed view of a PowerShell package provider object with `Name` and `Version` properties.
 */
using System;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.PowerShell.Commands
{
    /// <summary>
    /// Represents a package provider.
    /// </summary>
    internal class PackageProviderPropertySet : PSPropertySet
    {
        public const string NameName = "Name";
        public const string VersionName = "Version";

        public PackageProviderPropertySet()
        {
            // Each property is registered under the name its getter later reads, with a string or
            // version converter.
            Properties.Add(NameName, new PSProperty(NameName, PrimitivesPSPropertyConverter.StringConverter));
            Properties.Add(VersionName, new PSProperty(VersionName, PrimitivesPSPropertyConverter.VersionConverter));
        }

        public string Name
        {
            get { return Properties[NameName].GetValueAs<string>(); }
        }

        public Version Version
        {
            get { return Properties[VersionName].GetValueAs<Version>(); }
        }
    }
}
