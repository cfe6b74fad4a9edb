namespace Daldalio.Adaxes.PowerShellModule.Utils
{
    using System;
    using System.Security.Principal;

    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Utility methods for working with ADSI.
    /// </summary>
    internal static class AdsiUtils
    {
        /// <summary>
        /// A prefix for SID object paths.
        /// </summary>
        public const string SidFormatPrefix = "<SID=";

        /// <summary>
        /// A prefix for GUID object paths.
        /// </summary>
        public const string GuidFormatPrefix = "<GUID=";

        /// <summary>
        /// A suffix for either SID or GUID object paths.
        /// </summary>
        public const string GuidSidFormatSuffix = ">";

        /// <summary>
        /// Converts a security identifier to an object path.
        /// </summary>
        /// <param name="sid">A security identifier.</param>
        /// <returns>An object path.</returns>
        public static string ConvertSidToObjectPath(SecurityIdentifier sid)
        {
            // The buffer must be exactly BinaryLength bytes because GetBinaryForm writes the whole
            // SID starting at offset 0.
            byte[] sidBinary = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sidBinary, 0);

            // The result has the form "<SID=" + hex bytes + ">"; each byte becomes two hex
            // characters, so a 12-byte SID gives 24 characters between the prefix and the suffix.
            return SidFormatPrefix + Transform.ToHexString(sidBinary) + GuidSidFormatSuffix;
        }

        /// <summary>
        /// Converts an GUID to an ADSI object path.
        /// </summary>
        /// <param name="guid">A GUID.</param>
        /// <returns>An ADSI object path.</returns>
        public static string ConvertGuidToObjectPath(Guid guid)
        {
            // The "D" format gives 32 hex digits in hyphenated groups, such as 8-4-4-4-12, with no
            // braces, so the path reads "<GUID=xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx>".
            return GuidFormatPrefix + guid.ToString("D") + GuidSidFormatSuffix;
        }

        /// <summary>
        /// Creates a property entry.
        /// </summary>
        /// <param name="propertyName">A name of an ADSI property.</param>
        /// <param name="controlCode">An ADS property operation.</param>
        /// <param name="adsType">An ADS type of the property's value.</param>
        /// <param name="value">A value to set.</param>
        /// <returns>
        /// A property entry.
        /// </returns>
        public static AdsPropertyEntry CreatePropertyEntry(string propertyName, ADS_PROPERTY_OPERATION_ENUM controlCode, ADSTYPEENUM adsType, object value)
        {
            AdsPropertyEntry propertyEntry = new AdsPropertyEntry();
            propertyEntry.Name = propertyName;
            propertyEntry.ControlCode = controlCode;
            propertyEntry.ADsType = adsType;

            AdsPropertyValue propertyValue = new AdsPropertyValue();
            // The value is stored with the ADS type given by adsType, so callers
            // should only pass values that fit that type.
            propertyValue.PutObjectProperty(adsType, value);
            // The entry always carries exactly one value.
            propertyEntry.Values = new object[] { propertyValue };

            return propertyEntry;
        }

        /// <summary>
        /// Gets the property value.
        /// </summary>
        /// <param name="adsPropertyEntry">The ads property entry.</param>
        public static object GetPropertyValue(IADsPropertyEntry adsPropertyEntry)
        {
            object[] propertyValues = (object[])adsPropertyEntry.Values;

            // A property with no values returns null, so callers cannot tell an empty property
            // from a null value.
            if (propertyValues == null || propertyValues.Length == 0)
            {
                return null;
            }

            // Only the first value is read; any further values of a multi-valued property are
            // ignored.
            IADsPropertyValue2 propertyValue = (IADsPropertyValue2)propertyValues[0];
            // The type starts as ADSTYPE_UNKNOWN, and GetObjectProperty fills it in through the
            // ref argument.
            ADSTYPEENUM type = ADSTYPEENUM.ADSTYPE_UNKNOWN;
            return propertyValue.GetObjectProperty(ref type);
        }
    }
}
