/*
 * Base for formatters that turn one ADSI property entry into text for an operation name. A
 * subclass implements FormatEntry and can read the entry's first value with a default, or render
 * all its values as a list. Each value is converted by the service schema's syntax, capped in
 * length and then enclosed by the caller's OperationNameFormatter.
 */
namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    using System.Text;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Directory;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Resources;

    internal abstract class PropertyEntryFormatterBase
    {
        /// <summary>
        /// Upper bound on the characters kept from one formatted value before "..." is added.
        /// </summary>
        private const int MaxFormattedValueLength = 1024;

        private IADsPropertyEntry propertyEntry;

        protected PropertyEntryFormatterBase(IADsPropertyEntry propertyEntry)
        {
            this.propertyEntry = propertyEntry;
        }

        public abstract string FormatEntry(
            ADM_ACTIONNAMEFORMAT_ENUM format, BuildOperationNameContext buildOperationNameContext);


        protected IADsPropertyEntry PropertyEntry
        {
            get
            {
                return this.propertyEntry;
            }
        }

        /// <summary>
        /// Returns the first raw value, or defaultValue when the entry yields null or no values;
        /// extra values are ignored.
        /// </summary>
        protected T GetPropertyValue<T>(T defaultValue)
        {
            T[] values = AdsPropertyEntry.ExtractRawValues<T>(this.propertyEntry, false);
            return values == null || values.Length == 0 ? defaultValue : values[0];
        }

        /// <summary>
        /// Joins values as "a, b" plus the localized "and" text plus the last one; two values give
        /// "a" + and + "b" because the comma is only written before the second and later items. No
        /// values give an empty string.
        /// </summary>
        protected string FormatPropertyEntryValues(OperationNameFormatter formatter)
        {
            object[] values = AdsPropertyEntry.ExtractRawValues<object>(this.PropertyEntry, false);
            if (values == null || values.Length == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            if (values.Length == 1)
            {
                string formattedValue = FormatPropertyEntryValue(this.PropertyEntry.Name,
                    values[0], formatter);
                sb.Append(formattedValue);
            }
            else
            {
                for (int i = 0; i < values.Length - 1; i++)
                {
                    if (i != 0)
                    {
                        sb.Append(", ");
                    }
                    string formattedValue = FormatPropertyEntryValue(this.PropertyEntry.Name,
                        values[i], formatter);
                    sb.Append(formattedValue);
                }

                sb.Append(ActionNameTemplates.SetPropertiesActionAnd);

                string formattedValueLast = FormatPropertyEntryValue(this.PropertyEntry.Name,
                        values[values.Length - 1], formatter);
                sb.Append(formattedValueLast);
            }

            return sb.ToString();
        }

        private static string FormatPropertyEntryValue(string attributeName,
            object entryValue, OperationNameFormatter formatter)
        {
            string strValue;
            if (entryValue != null)
            {
                // A syntax detector over the service directory schema lets each value be converted
                // according to its attribute's syntax.
                ServiceSchemaPropertySyntaxDetector syntaxDetector =
                    new ServiceSchemaPropertySyntaxDetector(
                    Directory.Schema.ServiceDirectorySchemaProvider.Schema);
                strValue = PropertyValueFormatter.ConvertValueToString(
                    attributeName, entryValue, syntaxDetector);
            }
            else
            {
                strValue = string.Empty;
            }

            // Example: a 1500-character value keeps its first 1024 characters followed by "...",
            // and only then is enclosed, so markup is never cut off.
            if (!string.IsNullOrEmpty(strValue) && strValue.Length > MaxFormattedValueLength)
            {
                strValue = strValue.Substring(0, MaxFormattedValueLength) + "...";
            }

            return formatter.EnclosePropertyValue(strValue);
        }
    }
}
