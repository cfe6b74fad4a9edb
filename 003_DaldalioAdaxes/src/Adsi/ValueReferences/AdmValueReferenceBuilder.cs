/*
 * Lets COM clients assemble or take apart a value reference string from a property name, an
 * optional format, a text case and either text or date modifications. Build checks the fields,
 * turns them into formatter and modifier objects and asks ValueReference for the string. Parse
 * does the reverse. It accepts only a string that is exactly one value reference, resets every
 * field and then fills them from that reference's formatters and modifier. The plain properties
 * only store the fields that these two methods use.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.ValueReferences;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.ValueReferences
{
    /// <summary>
    /// Value reference builder component.
    /// </summary>
    [ComVisible(true)]
    [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
    [SuppressMessage("Microsoft.Design", "CA2210:AssembliesShouldHaveValidStrongNames")]
    [Guid("C94302B3-FB51-4B4C-8FA2-1767AEF89AFF")]
    public class AdmValueReferenceBuilder : IAdmValueReferenceBuilder
    {
        private string propertyName;
        private string format;
        private ValueReferenceTextCase textCase;
        private ValueReferenceTextModifications textModifications;
        private ValueReferenceDateModifications dateModifications;
        private bool convertDateToUtc;

        /// <summary>
        /// Gets or sets the property name.
        /// </summary>
        /// <value>The property name.</value>
        public string PropertyName
        {
            get => propertyName;
            set => propertyName = value;
        }

        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        /// <value>The format.</value>
        public string Format
        {
            get => format;
            set => format = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to convert date to UTC.
        /// </summary>
        /// <value>
        /// <c>true</c> to convert date to UTC format; otherwise, <c>false</c>.
        /// </value>
        public bool ConvertDateToUtc
        {
            get => convertDateToUtc;
            set => convertDateToUtc = value;
        }

        /// <summary>
        /// Gets or sets the text case.
        /// </summary>
        /// <value>The text case.</value>
        public ValueReferenceTextCase TextCase
        {
            get => textCase;
            set => textCase = value;
        }

        /// <summary>
        /// Gets or sets text string modifications.
        /// </summary>
        /// <value>The text modifications.</value>
        public ValueReferenceTextModifications TextModifications
        {
            get => textModifications;
            set => textModifications = value;
        }

        /// <summary>
        /// Gets or sets date value modifications.
        /// </summary>
        /// <value>The date modifications.</value>
        public ValueReferenceDateModifications DateModifications
        {
            get => dateModifications;
            set => dateModifications = value;
        }

        /// <summary>
        /// Builds a value reference string using the given parameters.
        /// </summary>
        /// <returns>A value reference string.</returns>
        public string Build()
        {
            // A property name is the only required part. Build throws InvalidOperationException
            // without it.
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new InvalidOperationException(AdsiStrings.ErrorPropertyIsNotSpecified);
            }

            List<ValueReferenceFormatter> formatters = null;
            // Formatters are applied in list order: the case formatter first, then the format
            // formatter. The list stays null when neither is set, and null is passed on instead of
            // an empty array.
            if (textCase != ValueReferenceTextCase.AsIs)
            {
                formatters = new List<ValueReferenceFormatter>
                {
                    textCase == ValueReferenceTextCase.Lower
                        ? TextCaseValueReferenceFormatter.ToLowerFormatter
                        : TextCaseValueReferenceFormatter.ToUpperFormatter
                };
            }
            if (!format.IsNullOrEmpty())
            {
                if (formatters == null)
                {
                    formatters = new List<ValueReferenceFormatter>();
                }

                formatters.Add(new FormatValueReferenceFormatter(format));
            }

            ValueReferenceModifier modifier = null;
            // A non-zero text length takes precedence, and any date modifications are then
            // ignored, since only one modifier can be passed. A padding character of '\0' means no
            // padding.
            if (textModifications.Length != 0)
            {
                modifier = textModifications.PaddingChar == '\0'
                    ? new StringValueReferenceModifier(textModifications.Length, null)
                    : new StringValueReferenceModifier(textModifications.Length, textModifications.PaddingChar);
            }
            else if (dateModifications.AddYears != 0 ||
                     dateModifications.AddMonths != 0 || 
                     dateModifications.AddDays != 0 || 
                     dateModifications.AddHours != 0 || 
                     dateModifications.AddMinutes != 0 || 
                     dateModifications.AddSeconds != 0 || 
                     dateModifications.SetTime ||
                     convertDateToUtc)
            {
                // A date modifier is built only when an offset is non-zero, a fixed time is
                // requested or UTC conversion is on. With all of these off, no modifier is
                // emitted.
                var dateModifier = new DateValueReferenceModifier(
                    dateModifications.AddYears, dateModifications.AddMonths, dateModifications.AddDays,
                    dateModifications.AddHours, dateModifications.AddMinutes, dateModifications.AddSeconds);
                if (dateModifications.SetTime)
                {
                    dateModifier.SetTimeModification(dateModifications.SetTimeHours, dateModifications.SetTimeMinutes);
                }
                if (convertDateToUtc)
                {
                    dateModifier.ConvertToUtc = true;
                }
                modifier = dateModifier;
            }

            return new ValueReference(propertyName, formatters != null ? formatters.ToArray() : null, modifier).ToString();
        }

        /// <summary>
        /// Parses the specified string as a value reference and fills in all properties with values described in this value reference.
        /// </summary>
        /// <param name="valueReferenceArg">The string of the value reference to be parsed.</param>
        public void Parse(string valueReferenceArg)
        {
            // Null or empty input is rejected before parsing.
            ExceptionHelper.ThrowIfNullOrEmpty(valueReferenceArg, "valueReferenceArg");

            var lowLevelValueReferenceExpression = new LowLevelValueReferenceExpression(valueReferenceArg);
            var items = lowLevelValueReferenceExpression.GetItems();
            var charsInfo = lowLevelValueReferenceExpression.GetCharsInfo();

            // The text must consist of exactly one item, and that item must be a value reference.
            // Surrounding literal text or a second reference throws ArgumentException.
            if (items.Length != 1 || !items[0].IsValueReference)
            {
                throw new ArgumentException(AdsiStrings.ErrorStrIsNotValueReference, nameof(valueReferenceArg));
            }
            var valueReference = ValueReference.BuildFromLowLevelObjects(charsInfo, 0);

            propertyName = valueReference.PropertyNameOrAlias;

            // Every field is reset first, so settings from an earlier Build or Parse do not
            // survive into the parsed result.
            format = null;
            textCase = ValueReferenceTextCase.AsIs;
            textModifications = new ValueReferenceTextModifications();
            dateModifications = new ValueReferenceDateModifications();
            convertDateToUtc = false;
            if (!valueReference.Formatters.IsNullOrEmpty())
            {
                // When a reference carries several formatters of one kind, the last one wins.
                foreach (var formatter in valueReference.Formatters)
                {
                    var textCaseFormatter = formatter as TextCaseValueReferenceFormatter;
                    if (textCaseFormatter != null)
                    {
                        textCase = textCaseFormatter.FormattingType == TextCaseValueReferenceFormatterType.ToLowerCase ? ValueReferenceTextCase.Lower : ValueReferenceTextCase.Upper;
                        continue;
                    }
                    if (formatter is FormatValueReferenceFormatter formatValueReferenceFormatter)
                    {
                        format = formatValueReferenceFormatter.Format;
                    }
                }
            }

            if (valueReference.Modifier != null)
            {
                if (valueReference.Modifier is StringValueReferenceModifier stringModifier)
                {
                    textModifications.Length = stringModifier.Length;
                    // With no padding character in the modifier, PaddingChar keeps its default,
                    // which Build reads back as no padding.
                    if (stringModifier.PaddingChar != null)
                    {
                        textModifications.PaddingChar = stringModifier.PaddingChar.Value;
                    }
                }
                if (valueReference.Modifier is DateValueReferenceModifier dateModifier)
                {
                    dateModifications.AddYears = dateModifier.AddYears;
                    dateModifications.AddMonths = dateModifier.AddMonths;
                    dateModifications.AddDays = dateModifier.AddDays;

                    dateModifications.AddHours = dateModifier.AddHours;
                    dateModifications.AddMinutes = dateModifier.AddMinutes;
                    dateModifications.AddSeconds = dateModifier.AddSeconds;

                    // Only hours and minutes of the fixed time are copied. Any seconds in
                    // SetTimeSpan are not kept.
                    if (dateModifier.SetTimeSpan != null)
                    {
                        dateModifications.SetTime = true;
                        dateModifications.SetTimeHours = dateModifier.SetTimeSpan.Value.Hours;
                        dateModifications.SetTimeMinutes = dateModifier.SetTimeSpan.Value.Minutes;
                    }
                    if (dateModifier.ConvertToUtc)
                    {
                        convertDateToUtc = true;
                    }
                }
            }
        }
    }
}
