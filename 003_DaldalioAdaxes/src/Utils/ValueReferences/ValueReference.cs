/*
 * Holds one parsed value reference and builds it from the per-character chunk types an expression
 * parser yields. BuildFromLowLevelObjects collects each chunk's characters into buffers. It then
 * turns text case and format into formatters, and length or date parts into a single modifier.
 * ToString writes the parts back in '%...%' form. ResolveAlias changes only ResolvedPropertyName
 * after construction. Equals and GetHashCode use the name as written, ignoring case, plus the
 * modifier and the formatters in order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Daldalio.Adaxes.Interop.Adsi.ValueReferences;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// A single value reference: a property name or alias between '%' marks, with optional
	/// formatters (":lower", ":upper", ":format[...]") and an optional modifier after ','
	/// (a text length with padding, or date offsets with set time and time zone), for example
	/// "%name:upper,3%" or "%accountExpires:format[yyyy-MM-dd],+1d,08:30,utc%".
	/// </summary>
	public sealed class ValueReference
	{
		#region Class Members

		/// <summary>
		/// ToString, Equals and GetHashCode read this field, and ResolveAlias never changes it, so
		/// their results stay the same before and after alias resolution.
		/// </summary>
		private readonly string propertyNameOrAlias;
		/// <summary>
		/// Not readonly because ResolveAlias replaces it.
		/// </summary>
		private string resolvedPropertyName;
		/// <summary>
		/// The array is stored, not copied: sorting the caller's array with SortFormatters reorders
		/// this reference's formatters too. Equals counts both null and an empty array as zero
		/// formatters.
		/// </summary>
		private readonly ValueReferenceFormatter[]? formatters;
		private readonly ValueReferenceModifier? modifier;

		public ValueReference(string propertyNameOrAlias, ValueReferenceFormatter[]? formatters,
			ValueReferenceModifier? modifier)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyNameOrAlias, "propertyNameOrAlias");

			this.propertyNameOrAlias = propertyNameOrAlias;
			// Until an alias resolver is applied, the name is taken as written.
			this.resolvedPropertyName = propertyNameOrAlias;
			this.formatters = formatters;
			this.modifier = modifier;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the property name or alias as written in the reference.
		/// </summary>
		public string PropertyNameOrAlias
		{
			get { return this.propertyNameOrAlias; }
		}

		/// <summary>
		/// Gets the property name after the alias was resolved (see <see cref="ResolveAlias"/>).
		/// </summary>
		public string ResolvedPropertyName
		{
			get { return this.resolvedPropertyName; }
		}

		/// <summary>
		/// Gets the formatters of the reference, or null when it has none.
		/// </summary>
		public ValueReferenceFormatter[]? Formatters
		{
			get { return this.formatters; }
		}

		/// <summary>
		/// Gets the modifier of the reference, or null when it has none.
		/// </summary>
		public ValueReferenceModifier? Modifier
		{
			get { return this.modifier; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Resolves the alias of the reference to a property name.
		/// </summary>
		public void ResolveAlias(IPropertyAliasResolver aliasResolver)
		{
			ExceptionHelper.ThrowIfNull(aliasResolver, "aliasResolver");

			// The name as written is passed even after an earlier call, so a second resolver
			// replaces the first result rather than chaining. A null or empty result falls back to
			// the written name.
			string resolved = aliasResolver.Resolve(this.propertyNameOrAlias);
			this.resolvedPropertyName = string.IsNullOrEmpty(resolved) ? this.propertyNameOrAlias : resolved;
		}

		/// <summary>
		/// Sorts the formatters in the order they are applied (<see cref="ValueReferenceFormatterOrder"/>);
		/// formatters of one order keep their places.
		/// </summary>
		public static void SortFormatters(ValueReferenceFormatter[]? formatters)
		{
			if (formatters == null || formatters.Length < 2)
			{
				return;
			}

			// Insertion sort: stable, and the arrays hold two items at most.
			for (int i = 1; i < formatters.Length; i++)
			{
				ValueReferenceFormatter current = formatters[i];
				int j = i - 1;
				// The strict '>' leaves equal orders in place. Orders 2, 1, 1 become 1, 1, 2 with
				// the two 1s in their first relative order: at i=1 the 2 shifts right, and at i=2
				// the shift stops at the equal 1.
				while (j >= 0 && formatters[j].Order > current.Order)
				{
					formatters[j + 1] = formatters[j];
					j--;
				}
				formatters[j + 1] = current;
			}
		}

		/// <summary>
		/// Builds the value reference that starts at the given '%' of a parsed expression.
		/// </summary>
		internal static ValueReference BuildFromLowLevelObjects(LowLevelValueReferenceExpressionCharInfo[] chars, int startIndex)
		{
			ExceptionHelper.ThrowIfNull(chars, "chars");
			if (startIndex < 0 || startIndex >= chars.Length)
			{
				throw new ArgumentOutOfRangeException("startIndex");
			}

			StringBuilder propertyName = new StringBuilder();
			StringBuilder textCase = new StringBuilder();
			StringBuilder format = null;
			StringBuilder length = new StringBuilder();
			char? paddingChar = null;
			StringBuilder time = new StringBuilder();
			StringBuilder timeZone = new StringBuilder();
			bool hasDateModification = false;
			int[] dateOffsets = new int[6];
			char dateOperator = '+';
			StringBuilder dateValue = new StringBuilder();

			int index = startIndex;
			// A startIndex on the opening mark is stepped over, so only the next StartEndChar ends
			// collection. Otherwise collection begins at startIndex itself.
			if (chars[index].ChunkType == ValueReferenceChunkType.StartEndChar)
			{
				index++;
			}

			for (; index < chars.Length; index++)
			{
				LowLevelValueReferenceExpressionCharInfo charInfo = chars[index];
				if (charInfo.ChunkType == ValueReferenceChunkType.StartEndChar)
				{
					break;
				}

				// Chunk types the switch does not name add nothing to any buffer.
				switch (charInfo.ChunkType)
				{
					case ValueReferenceChunkType.PropertyName:
						propertyName.Append(charInfo.Char);
						break;
					case ValueReferenceChunkType.TextCase:
						textCase.Append(charInfo.Char);
						break;
					// Each FormatValueStart begins a fresh buffer, so only the last format
					// section's text survives. The null check drops FormatValue characters that
					// come before any start.
					case ValueReferenceChunkType.FormatValueStart:
						format = new StringBuilder();
						break;
					case ValueReferenceChunkType.FormatValue:
						format?.Append(charInfo.Char);
						break;
					case ValueReferenceChunkType.TextModificationLength:
						length.Append(charInfo.Char);
						break;
					case ValueReferenceChunkType.TextModificationPaddingChar:
						// An escaped '%' takes two chars ("%%"); the first one is the padding.
						if (!paddingChar.HasValue)
						{
							paddingChar = charInfo.Char;
						}
						break;
					case ValueReferenceChunkType.DateModificationOperator:
						// A new operator discards unfinished digits. The buffered value is applied
						// only when its type letter arrives.
						hasDateModification = true;
						dateOperator = charInfo.Char;
						dateValue.Length = 0;
						break;
					case ValueReferenceChunkType.DateModificationValue:
						dateValue.Append(charInfo.Char);
						break;
					case ValueReferenceChunkType.DateModificationValueType:
						// For example, an operator '-', value digit 2 and the hour type letter add
						// -2 to dateOffsets[3]. A repeated letter accumulates, so two day offsets
						// of +1 and +2 give 3.
						AddDateOffset(dateOffsets, charInfo.Char, dateOperator, dateValue.ToString());
						dateValue.Length = 0;
						break;
					case ValueReferenceChunkType.DateModificationTime:
						hasDateModification = true;
						time.Append(charInfo.Char);
						break;
					case ValueReferenceChunkType.DateTimeZone:
						hasDateModification = true;
						timeZone.Append(charInfo.Char);
						break;
				}
			}

			List<ValueReferenceFormatter> formatters = new List<ValueReferenceFormatter>();
			string textCaseName = textCase.ToString();
			// Only the lower or upper constant, compared ignoring case, adds a text-case
			// formatter; other text adds none. The format formatter is appended after it in list
			// order.
			if (StringComparer.OrdinalIgnoreCase.Equals(textCaseName, ValueReferenceConstants.TextCaseLower))
			{
				formatters.Add(TextCaseValueReferenceFormatter.ToLowerFormatter);
			}
			else if (StringComparer.OrdinalIgnoreCase.Equals(textCaseName, ValueReferenceConstants.TextCaseUpper))
			{
				formatters.Add(TextCaseValueReferenceFormatter.ToUpperFormatter);
			}
			if (format != null)
			{
				formatters.Add(new FormatValueReferenceFormatter(
					FormatValueReferenceFormatter.UnescapeFormatValue(format.ToString())));
			}

			ValueReferenceModifier? modifier = null;
			// A length takes precedence: when both length and date chunks occur, the date parts
			// are dropped. int.Parse throws for a length beyond int range, such as 99999999999.
			if (length.Length > 0)
			{
				modifier = new StringValueReferenceModifier(
					int.Parse(length.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture), paddingChar);
			}
			else if (hasDateModification)
			{
				DateValueReferenceModifier dateModifier = new DateValueReferenceModifier(
					dateOffsets[0], dateOffsets[1], dateOffsets[2], dateOffsets[3], dateOffsets[4], dateOffsets[5]);
				// The set time applies only when the text splits into exactly two integers, as
				// "08:30" gives 8 and 30. One part, three parts or empty text leaves the time
				// unset.
				string[] timeParts = time.ToString().Split(ValueReferenceConstants.SetTimeSeparator);
				if (timeParts.Length == 2 &&
					int.TryParse(timeParts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int hours) &&
					int.TryParse(timeParts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int minutes))
				{
					dateModifier.SetTimeModification(hours, minutes);
				}
				// Zone text other than the UTC constant, compared ignoring case, leaves
				// ConvertToUtc as the constructor set it.
				if (StringComparer.OrdinalIgnoreCase.Equals(timeZone.ToString(), ValueReferenceConstants.DateTimeZoneUtc))
				{
					dateModifier.ConvertToUtc = true;
				}
				modifier = dateModifier;
			}

			return new ValueReference(propertyName.ToString(),
				formatters.Count > 0 ? formatters.ToArray() : null, modifier);
		}

		public override string ToString()
		{
			StringBuilder result = new StringBuilder();
			result.Append(ValueReferenceConstants.ValueReferenceDelimiter);
			result.Append(this.propertyNameOrAlias);
			if (this.formatters != null)
			{
				foreach (ValueReferenceFormatter formatter in this.formatters)
				{
					string formatterString = formatter.ToString();
					// An empty formatter or modifier string writes no delimiter either, so the
					// output has no dangling separator.
					if (!string.IsNullOrEmpty(formatterString))
					{
						result.Append(ValueReferenceConstants.FormatDelimiter);
						result.Append(formatterString);
					}
				}
			}
			if (this.modifier != null)
			{
				string modifierString = this.modifier.ToString();
				if (!string.IsNullOrEmpty(modifierString))
				{
					result.Append(ValueReferenceConstants.ModificationDelimiter);
					result.Append(modifierString);
				}
			}
			result.Append(ValueReferenceConstants.ValueReferenceDelimiter);
			return result.ToString();
		}

		public override bool Equals(object? obj)
		{
			if (ReferenceEquals(obj, this))
			{
				return true;
			}

			ValueReference? other = obj as ValueReference;
			if (other == null)
			{
				return false;
			}

			// Names compare ignoring case, so %Name% and %name% are equal, matching GetHashCode.
			// The static Equals treats two null modifiers as equal.
			if (!StringComparer.OrdinalIgnoreCase.Equals(this.propertyNameOrAlias, other.propertyNameOrAlias) ||
				!Equals(this.modifier, other.modifier))
			{
				return false;
			}

			int count = this.formatters == null ? 0 : this.formatters.Length;
			int otherCount = other.formatters == null ? 0 : other.formatters.Length;
			if (count != otherCount)
			{
				return false;
			}
			// Formatters compare position by position, so the same two in swapped order are
			// unequal unless both arrays were sorted first.
			for (int i = 0; i < count; i++)
			{
				if (!Equals(this.formatters![i], other.formatters![i]))
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			int result = StringComparer.OrdinalIgnoreCase.GetHashCode(this.propertyNameOrAlias);
			if (this.modifier != null)
			{
				result ^= this.modifier.GetHashCode();
			}
			if (this.formatters != null)
			{
				foreach (ValueReferenceFormatter formatter in this.formatters)
				{
					// Multiplying by 31 before each fold makes the hash depend on formatter order,
					// as Equals does. unchecked lets the product wrap instead of throwing in a
					// checked build.
					result = unchecked(result * 31) ^ formatter.GetHashCode();
				}
			}
			return result;
		}

		#endregion

		#region Private methods

		private static void AddDateOffset(int[] dateOffsets, char valueType, char dateOperator, string value)
		{
			// A value that does not parse, such as empty digits when a type letter follows the
			// operator directly, adds nothing.
			if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int offset))
			{
				return;
			}
			if (dateOperator == ValueReferenceConstants.MinusOperator)
			{
				offset = -offset;
			}

			// Slots 0 to 5 hold years, months, days, hours, minutes and seconds, in the order they
			// are passed to DateValueReferenceModifier. An unrecognized letter adds nothing.
			switch (valueType)
			{
				case ValueReferenceConstants.YearChar: dateOffsets[0] += offset; break;
				case ValueReferenceConstants.MonthChar: dateOffsets[1] += offset; break;
				case ValueReferenceConstants.DayChar: dateOffsets[2] += offset; break;
				case ValueReferenceConstants.HourChar: dateOffsets[3] += offset; break;
				case ValueReferenceConstants.MinuteChar: dateOffsets[4] += offset; break;
				case ValueReferenceConstants.SecChar: dateOffsets[5] += offset; break;
			}
		}

		#endregion
	}
}
