/*
 * Converter for simple value types. Values go to PowerShell unchanged and come back coerced by
 * LanguagePrimitives.ConvertTo to the type given at construction, using invariant culture. Shared
 * instances exist for string arrays, string, int, Int64 and Version; InstalledModulePropertySet
 * uses the string and Version ones.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell
{
    using System;
    using System.Management.Automation;

    internal class PrimitivesPSPropertyConverter : PSPropertyConverter
    {
        /// <summary>
        /// Stateless apart from the target type, so one instance per type can be shared by every
        /// property that needs it.
        /// </summary>
        private static readonly PrimitivesPSPropertyConverter stringsConverter = new PrimitivesPSPropertyConverter(typeof(string[]));
        private static readonly PrimitivesPSPropertyConverter stringConverter = new PrimitivesPSPropertyConverter(typeof(string));
        private static readonly PrimitivesPSPropertyConverter intConverter = new PrimitivesPSPropertyConverter(typeof(int));
        private static readonly PrimitivesPSPropertyConverter int64Converter = new PrimitivesPSPropertyConverter(typeof(Int64));
        private static readonly PrimitivesPSPropertyConverter versionConverter = new PrimitivesPSPropertyConverter(typeof(Version));

        private readonly Type valueType;

        public PrimitivesPSPropertyConverter(Type valueType)
        {
            this.valueType = valueType;
        }

        public override object ConvertToPowerShell(object value)
        {
            return value;
        }

        /// <summary>
        /// Throws when the value can't be coerced. Invariant culture makes parsing independent of
        /// the machine's settings; for example, the string "2.1.0" becomes Version 2.1.0 for the
        /// Version instance. LoadFromPSObject never passes null here.
        /// </summary>
        public override object ConvertFromPowerShell(object psValue)
        {
            return LanguagePrimitives.ConvertTo(psValue, valueType, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static PrimitivesPSPropertyConverter StringsConverter
        {
            get { return stringsConverter; }
        }

        public static PrimitivesPSPropertyConverter StringConverter
        {
            get { return stringConverter; }
        }

        public static PrimitivesPSPropertyConverter IntConverter
        {
            get { return intConverter; }
        }

        public static PrimitivesPSPropertyConverter Int64Converter
        {
            get { return int64Converter; }
        }

        public static PrimitivesPSPropertyConverter VersionConverter
        {
            get { return versionConverter; }
        }
    }
}
