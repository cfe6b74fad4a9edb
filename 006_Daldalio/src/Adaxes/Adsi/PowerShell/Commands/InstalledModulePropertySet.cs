/*
 * Declares the three columns read from Get-InstalledModule output: Name, Version and Description.
 * Each has a converter that LoadFromPSObject uses to coerce the raw PowerShell value to the
 * declared type.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell.Commands
{
    using System;

    internal class InstalledModulePropertySet : PSPropertySet
    {
        public const string NameName = "Name";
        public const string VersionName = "Version";
        public const string DescriptionName = "Description";

        /// <summary>
        /// Each key matches its PSProperty name, so LoadFromPSObject looks up the value in the
        /// result object under that same name.
        /// </summary>
        public InstalledModulePropertySet()
        {
            Properties.Add(NameName, new PSProperty(NameName, PrimitivesPSPropertyConverter.StringConverter));
            Properties.Add(VersionName, new PSProperty(VersionName, PrimitivesPSPropertyConverter.VersionConverter));
            Properties.Add(DescriptionName, new PSProperty(DescriptionName, PrimitivesPSPropertyConverter.StringConverter));
        }

        public string Name
        {
            get { return Properties[NameName].GetValueAs<string>(); }
        }

        /// <summary>
        /// Returns null when the result had no Version, because GetValueAs falls back to
        /// default(Version).
        /// </summary>
        public Version Version
        {
            get { return Properties[VersionName].GetValueAs<Version>(); }
        }

        public string Description
        {
            get { return Properties[DescriptionName].GetValueAs<string>(); }
        }
    }
}
