/*
 * Converts enum-typed property values to plain strings for PowerShell and back, using invariant
 * culture in both directions. Values going out become a string, or a string array when the
 * converter is multi-valued. Values coming in are parsed by name into the enum's int value, or
 * into an enum array when multi-valued. An optional fallback value replaces names that fail to
 * parse, and for [Flags] enums the names that do parse are kept and ORed with that fallback.
 */
using System;
using System.Globalization;
using System.Management.Automation;
using System.Reflection;
using System.Text;

namespace Daldalio.Adaxes.Adsi.PowerShell
{
    internal class EnumPSPropertyConverter : PSPropertyConverter
    {
        private readonly Type enumType;
        private readonly bool multiValued;
        /// <summary>
        /// Fallback for single-valued input that fails to parse. Only the (Type, int?) constructor
        /// sets it, and that constructor always makes the converter single-valued.
        /// </summary>
        private int? unknownValue;

        public EnumPSPropertyConverter(Type enumType)
            : this(enumType, false)
        {
        }

        public EnumPSPropertyConverter(Type enumType, int? unknownValue)
            : this(enumType, false)
        {
            this.unknownValue = unknownValue;
        }

        public EnumPSPropertyConverter(Type enumType, bool multiValued)
        {
            this.enumType = enumType;
            this.multiValued = multiValued;
        }

        public override object ConvertToPowerShell(object value)
        {
            if (value == null)
            {
                return null;
            }

            if (multiValued)
            {
                return LanguagePrimitives.ConvertTo(value, typeof(string[]), CultureInfo.InvariantCulture);
            }

            return LanguagePrimitives.ConvertTo(value, typeof(string), CultureInfo.InvariantCulture);
        }

        public override object ConvertFromPowerShell(object psValue)
        {
            if (multiValued)
            {
                return LanguagePrimitives.ConvertTo(psValue, enumType.MakeArrayType(), CultureInfo.InvariantCulture);
            }

            // Null single-valued input yields 0 rather than null.
            if (psValue == null)
            {
                return 0;
            }

            var str = (string)LanguagePrimitives.ConvertTo(psValue, typeof(string), CultureInfo.InvariantCulture);
            try
            {
                return (int)Enum.Parse(enumType, str);
            }
            catch (ArgumentException)
            {
                // Without a fallback, the ArgumentException from Enum.Parse propagates unchanged.
                if (unknownValue.HasValue)
                {
                    if (IsFlagsEnumType(enumType))
                    {
                        return ExtractKnownFlags(str) | unknownValue.Value;
                    }

                    return unknownValue.Value;
                }

                throw;
            }
        }

        private static bool IsFlagsEnumType(Type enumType)
        {
            using (var enumerator = enumType.GetCustomAttributes<FlagsAttribute>().GetEnumerator())
            {
                var hasFlagsAttribute = enumerator.MoveNext();
                return hasFlagsAttribute;
            }
        }

        /// <summary>
        /// Splits on commas and drops all whitespace, so "A B" is read as the single name "AB". It
        /// ORs the values of the names that parse, and unknown names add 0. For example, with A = 1
        /// and B = 4, "A, X ,B" gives 1 | 0 | 4 = 5.
        /// </summary>
        private int ExtractKnownFlags(string str)
        {
            var result = 0;
            var nameBuilder = new StringBuilder();

            for (var i = 0; i < str.Length; i++)
            {
                var ch = str[i];
                if (char.IsWhiteSpace(ch))
                {
                    continue;
                }

                if (ch == ',')
                {
                    if (nameBuilder.Length > 0)
                    {
                        result |= ParseFlagEnumItem(nameBuilder.ToString());
                        nameBuilder.Clear();
                    }
                    continue;
                }

                nameBuilder.Append(ch);
            }

            if (nameBuilder.Length > 0)
            {
                result |= ParseFlagEnumItem(nameBuilder.ToString());
            }
            return result;
        }

        private int ParseFlagEnumItem(string str)
        {
            try
            {
                return (int)Enum.Parse(enumType, str);
            }
            catch (ArgumentException)
            {
                return 0;
            }
        }
    }
}
