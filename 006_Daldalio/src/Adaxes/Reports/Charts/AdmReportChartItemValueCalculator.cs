/*
 * Computes one integer for a report chart item from a set of search results, using the chosen
 * calculation: total count, sum, empty or non-empty count, unique or non-unique value count, count
 * of a specific value, or count of values in a range. CalculateValue reads the column identifier
 * and hands off to a private counter. Each counter reads column values through
 * GetValueFromSearchResult and converts them to the column's directory syntax with TryConvertValue
 * before comparing. Specific, minimum and maximum values may contain value references; these are
 * resolved against the report arguments before use, and any problems go to the optional execution
 * log. The settings round-trip through XML, where the column is stored as an identifier and looked
 * up again in the column collection passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Reports.Charts
{
	/// <summary>
	/// Callers set the properties first and then call CalculateValue; the calculation reads those
	/// fields and never writes to them.
	/// </summary>
	[ComVisible(true)]
	public class AdmReportChartItemValueCalculator : AdmMarshalByRefObject, IAdmReportChartItemValueCalculator, IXmlSerializable
	{
		/// <summary>
		/// The column collection is required because ReadXml turns the stored column identifier
		/// back into a column object through it.
		/// </summary>
		public AdmReportChartItemValueCalculator(IAdmReportColumns columns)
		{
			if( columns == null )
			{
				throw new ArgumentNullException( "columns" );
			}

			this.columns = columns;
		}

		#region IAdmReportChartItemValueCalculator Members

		/// <summary>
		/// The column whose string identifier names the property read from each search result; when
		/// it is null, CalculateValue uses an empty identifier.
		/// </summary>
		public object Column
		{
			get { return column; }
			set { column = value; }
		}

		public ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM Type
		{
			get { return type; }
			set { type = value; }
		}

		public object SpecificValue
		{
			get { return specificValue; }
			set { specificValue = value; }
		}

		/// <summary>
		/// Any nonzero mask switches specific-value counting from equality comparison to bitwise
		/// comparison of the masked bits.
		/// </summary>
		public int SpecificValueMask
		{
			get { return specificValueMask; }
			set { specificValueMask = value; }
		}

		/// <summary>
		/// Used only when the mask is nonzero: AND requires every masked bit to match, and any
		/// other value requires at least one masked bit to match.
		/// </summary>
		public ADM_LOGICALOPERATION_ENUM SpecificValueLogicalOperator
		{
			get { return specificValueLogicalOperator; }
			set { specificValueLogicalOperator = value; }
		}

		public object MinValue
		{
			get { return minValue; }
			set { minValue = value; }
		}

		public object MaxValue
		{
			get { return maxValue; }
			set { maxValue = value; }
		}

		/// <summary>
		/// Both search results and arguments must be non-null, even for calculations that do not
		/// use them, but the log may be null. Some calculators return -1 when a value cannot be
		/// converted to Int32 or overflows it.
		/// </summary>
		public int CalculateValue(IAdmSearchResult[] itemsArg,
			IAdmReportArguments argumentsArg, IAdmExecutionLogEntryCollection logArg)
		{
			if( itemsArg == null )
			{
				throw new ArgumentNullException("itemsArg");
			}
			if( argumentsArg == null )
			{
				throw new ArgumentNullException("argumentsArg");
			}

			// The identifier is used as the property name passed to each search result, and it is
			// also the value written to XML.
			string columnId = Column != null ?
				ReportUtils.GetColumnStringIdentifier(Column) : String.Empty;

			switch( Type )
			{
				case ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM.ADM_REPORTCHARTITEMCALCULATORTYPE_SPECFICVALUECOUNT:
					return CalculateSpecificValueCount(itemsArg, columnId,
						argumentsArg, logArg);
				case ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM.ADM_REPORTCHARTITEMCALCULATORTYPE_TOTALCOUNT:
					// Ignores the column and counts every result, including results that lack the
					// property.
					return itemsArg.Length;
				case ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM.ADM_REPORTCHARTITEMCALCULATORTYPE_SUM:
					return CalculateSum(itemsArg, columnId);
				case ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM.ADM_REPORTCHARTITEMCALCULATORTYPE_EMPTYCOUNT:
					return CalculateEmptyValues(itemsArg, columnId, true);
				case ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM.ADM_REPORTCHARTITEMCALCULATORTYPE_NONEMPTYCOUNT:
					return CalculateEmptyValues(itemsArg, columnId, false);
				case ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM.ADM_REPORTCHARTITEMCALCULATORTYPE_UNIQUECOUNT:
					return CalculateUniqueValues(itemsArg, columnId, true);
				case ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM.ADM_REPORTCHARTITEMCALCULATORTYPE_NONUNIQUECOUNT:
					return CalculateUniqueValues(itemsArg, columnId, false);
				case ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM.ADM_REPORTCHARTITEMCALCULATORTYPE_RANGE:
					return CalculateValuesInRange(itemsArg, columnId,
						argumentsArg, logArg);
				// The property setter does not check the value, so undefined enumeration values
				// are rejected here instead.
				default:
					throw new InvalidOperationException();
			}
		}

		#endregion

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Reads the attributes of the current element first, then the three child elements in the
		/// order WriteXml writes them, and finally advances the reader one more node.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			if( reader == null )
			{
				throw new ArgumentNullException("reader");
			}
			if( reader.NodeType != XmlNodeType.Element )
			{
				throw new ArgumentException(Resources.Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			string columnId = XmlSerializationHelper.ReadStringAttribute(
				reader, xmlAttributeColumn, null, true);
			// The column is stored only as an identifier, so it is resolved against the
			// constructor's collection rather than deserialized.
			column = columns != null ? columns.GetColumnByIdentifier(columnId) : null;

			int intValue = XmlSerializationHelper.ReadIntAttribute(reader,
				xmlAttributeType, null, true);
			// An integer not defined in the enumeration is rejected before the cast, so a
			// malformed document cannot set an undefined type.
			ExceptionHelper.ThrowIfValueNotInEnum(
				typeof(ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM), intValue);
			type = (ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM)intValue;

			specificValueMask = XmlSerializationHelper.ReadIntAttribute(reader,
				xmlAttributeSpecificValueMask, null, true);
			intValue = XmlSerializationHelper.ReadIntAttribute(reader,
				xmlAttributeSpecificValueLogicalOperator, null, true);
			ExceptionHelper.ThrowIfValueNotInEnum(
				typeof(ADM_LOGICALOPERATION_ENUM), intValue);
			specificValueLogicalOperator = (ADM_LOGICALOPERATION_ENUM)intValue;

			// ReadToFollowing moves forward to the next element with this name. An empty element
			// means null, because WriteXml writes no content for a null value.
			reader.ReadToFollowing(xmlElementSpecificValue);
			if( reader.IsEmptyElement )
			{
				specificValue = null;
			}
			else
			{
				// Steps from the start tag into the element content, where the Base64 text of the
				// serialized object is.
				reader.Read();
				specificValue = XmlSerializationHelper.ReadSerializedObjectAsBase64(reader);
			}

			reader.ReadToFollowing(xmlElementMinValue);
			if( reader.IsEmptyElement )
			{
				minValue = null;
			}
			else
			{
				reader.Read();
				minValue = XmlSerializationHelper.ReadSerializedObjectAsBase64(reader);
			}

			reader.ReadToFollowing(xmlElementMaxValue);
			if( reader.IsEmptyElement )
			{
				maxValue = null;
			}
			else
			{
				reader.Read();
				maxValue = XmlSerializationHelper.ReadSerializedObjectAsBase64(reader);
			}

			reader.Read();
		}

		public void WriteXml(XmlWriter writer)
		{
			if( writer == null )
			{
				throw new ArgumentNullException("writer");
			}

			// The version attribute is written together with the settings attributes; the column
			// is written as its string identifier, or as an empty string when no column is set.
			XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);

			string columnId = column == null ?
				string.Empty : ReportUtils.GetColumnStringIdentifier(column);
			writer.WriteAttributeString(xmlAttributeColumn, columnId);
			XmlSerializationHelper.WriteIntAttribute(writer,
				xmlAttributeType, null, (int)type);
			XmlSerializationHelper.WriteIntAttribute(writer,
				xmlAttributeSpecificValueMask, null, specificValueMask);
			XmlSerializationHelper.WriteIntAttribute(writer,
				xmlAttributeSpecificValueLogicalOperator, null,
				(int)specificValueLogicalOperator);

			// Each of the three values gets its own element even when it is null, which keeps the
			// element order ReadXml depends on; a null value produces an element with no content.
			writer.WriteStartElement(xmlElementSpecificValue);
			if( specificValue != null )
			{
				XmlSerializationHelper.WriteSerializedObjectAsBase64(
					writer, specificValue);
			}
			writer.WriteEndElement();

			writer.WriteStartElement(xmlElementMinValue);
			if( minValue != null )
			{
				XmlSerializationHelper.WriteSerializedObjectAsBase64(
					writer, minValue);
			}
			writer.WriteEndElement();

			writer.WriteStartElement(xmlElementMaxValue);
			if( maxValue != null )
			{
				XmlSerializationHelper.WriteSerializedObjectAsBase64(
					writer, maxValue);
			}
			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// Resolves any value reference in SpecificValue, converts the result to the column's
		/// syntax, picks the equality comparer, and then passes everything to the overload that
		/// counts. Timestamp columns use the large-integer timestamp comparer instead of the
		/// syntax's own comparer.
		/// </summary>
		private int CalculateSpecificValueCount(IEnumerable<IAdmSearchResult> items,
			string columnId, IAdmReportArguments arguments, IAdmExecutionLogEntryCollection log)
		{
			object specificValue = ResolveValueReferences(SpecificValue, arguments, log);

			Syntax syntax;
			IEqualityComparer comparer;
#pragma warning disable CS0618
			if( AdmReportHelper.IsTimestampColumn(Column) )
			{
				syntax = Syntax.Timestamp;
				comparer = AdsLargeIntegerComparer.InstanceTimestamp;
			}
			else
			{
				syntax = AdmReportHelper.GetColumnSyntax(Column);
				comparer = syntax.AdsType.EqualityComparer;
			}
#pragma warning restore CS0618

			object value = null;
			if( specificValue != null )
			{
				// When the value does not convert to the column syntax, it is turned into display
				// text and the string syntax is used instead. An overflow here returns -1, and a
				// format or cast failure returns a count of 0.
				value = TryConvertValue(specificValue, syntax);
				if( value == null )
				{
					try
					{
						value = syntax.ToString(specificValue,
						                        LocalizationContext.Current);
					}
					catch( OverflowException )
					{
						return -1;
					}
					catch( FormatException )
					{
						return 0;
					}
					catch( InvalidCastException )
					{
						return 0;
					}
					syntax = Syntax.String;
				}
			}
			// An empty string counts as no value. In the unmasked path, the count then becomes the
			// number of results with no value for the column; in the masked path, null compares as
			// 0.
			if( value is string && String.IsNullOrEmpty((string)value) )
			{
				value = null;
			}

			return CalculateSpecificValueCount(
				items, columnId, value, syntax, comparer);
		}

		private int CalculateSpecificValueCount(IEnumerable<IAdmSearchResult> items,
			string columnId, object valueToCalculate, Syntax syntax, IEqualityComparer comparer)
		{
			if( items == null )
			{
				throw new ArgumentNullException("items");
			}

			if( SpecificValueMask != 0 )
			{
				return CalculateSpecificValueCountWithMask(items, columnId, valueToCalculate);
			}

			return CalculateSpecificValueCountNoMask(
				items, columnId, valueToCalculate, syntax, comparer);
		}

		/// <summary>
		/// Counts results that have at least one value whose masked bits match the specific value.
		/// A match breaks out of the value loop, so each result adds at most one.
		/// </summary>
		private int CalculateSpecificValueCountWithMask(IEnumerable<IAdmSearchResult> items,
			string columnId, object valueToCalculate)
		{
			if( items == null )
			{
				throw new ArgumentNullException("items");
			}

			// A null specific value compares as 0 on every masked bit. A specific value that
			// cannot be read as an Int32 makes the whole result -1.
			int valToMask;
			if( valueToCalculate == null )
			{
				valToMask = 0;
			}
			else
			{
				try
				{
					valToMask = Convert.ToInt32(
						valueToCalculate, CultureInfo.InvariantCulture);
				}
				catch( OverflowException )
				{
					return -1;
				}
				catch( FormatException )
				{
					return -1;
				}
				catch( InvalidCastException )
				{
					return -1;
				}
			}

			// For userAccountControl, when the mask includes the 'cannot change password' bit or
			// the sign bit for 'user must change password', FixAccountOptionsFlag recomputes those
			// bits for each result by binding to the object.
			bool isUac = StringComparer.OrdinalIgnoreCase.Equals(
				columnId, "userAccountControl");
			int fixFlags = 0;
			if( isUac )
			{
				if( (SpecificValueMask & (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE) != 0 )
				{
					fixFlags |= (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE;
				}
				if( (SpecificValueMask & userMustChangePasswordFlag) != 0 )
				{
					fixFlags |= userMustChangePasswordFlag;
				}
			}

			int count = 0;
			foreach( IAdmSearchResult searchResult in items )
			{
				object[] obj = GetValueFromSearchResult(searchResult, columnId);
				if( obj != null )
				{
					foreach( object o in obj )
					{
						// A value that cannot be converted to Int32 is skipped, and the remaining
						// values of the same result are still tried.
						int val;
						try
						{
							val = Convert.ToInt32(
								o, CultureInfo.InvariantCulture);
						}
						catch( OverflowException )
						{
							continue;
						}
						catch( FormatException )
						{
							continue;
						}
						catch( InvalidCastException )
						{
							continue;
						}
						if( fixFlags != 0 && o != null )
						{
							val = FixAccountOptionsFlag(val, searchResult, fixFlags);
						}

						switch( SpecificValueLogicalOperator )
						{
							case ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND:
								// Example with mask 0x3 and specific value 0x1: a stored 0x5 has
								// masked bits 0x1 and is counted, while a stored 0x7 has masked
								// bits 0x3 and is not.
								if( (valToMask & SpecificValueMask) != (val & SpecificValueMask) )
								{
									continue;
								}
								count++;
								break; // break into first foreach
							case ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR:
							default:
								// Walks all 32 bit positions from the lowest; shifting the top bit
								// left gives 0, which ends the loop. With mask 0x3 and specific
								// value 0x1, a stored 0x7 matches through bit 0, while a stored
								// 0x2 differs on both masked bits and is not counted.
								int flag = 1;
								bool found = false;
								while( flag != 0 )
								{
									if( (SpecificValueMask & flag) == flag &&
										(valToMask & flag) == (val & flag) )
									{
										count++;
										found = true;
										break; // break into while
									}
									flag <<= 1;
								}
								if( found )
								{
									break; // break into first foreach
								}
								else
								{
									continue;
								}
						}
						break; // break into second foreach (break into first foreach is
							   // provided above)
					}
				}
			}

			return count;
		}

		/// <summary>
		/// Counts results where some value, after conversion to the column syntax, equals the
		/// target under the comparer. When either the target or the result's values are missing,
		/// the result counts only if both are missing.
		/// </summary>
		private int CalculateSpecificValueCountNoMask(IEnumerable<IAdmSearchResult> items,
			string columnId, object valueToCalculate, Syntax syntax, IEqualityComparer comparer)
		{
			if( items == null )
			{
				throw new ArgumentNullException("items");
			}
			if( syntax == null )
			{
				throw new ArgumentNullException("syntax");
			}
			if( comparer == null )
			{
				throw new ArgumentNullException("comparer");
			}

			int count = 0;
			bool isNeverRuleEnabled = false;
			// For accountExpires, a target that AdsLargeInteger reports as 'never' also matches
			// stored values it reports as unspecified, so either kind of stored value counts for
			// that target.
			if( StringComparer.OrdinalIgnoreCase.Equals(columnId, "accountExpires") )
			{
				if( valueToCalculate is IADsLargeInteger val )
				{
					isNeverRuleEnabled = AdsLargeInteger.IsNever(val);
				}
			}
			foreach( IAdmSearchResult searchResult in items )
			{
				object[] obj = GetValueFromSearchResult(searchResult, columnId);
				if( obj == null || valueToCalculate == null )
				{
					if( obj == null && valueToCalculate == null )
					{
						count++;
					}
					continue;
				}

				foreach( object o in obj )
				{
					// A value that fails conversion is ignored instead of failing the whole count.
					object val = TryConvertValue(o, syntax);
					if( val != null )
					{
						if( comparer.Equals(val, valueToCalculate) )
						{
							count++;
							break;
						}
						if( isNeverRuleEnabled )
						{
							if( val is IADsLargeInteger st &&
								AdsLargeInteger.IsUnspecified(st) )
							{
								count++;
								break;
							}
						}
					}
				}
			}

			return count;
		}

		/// <summary>
		/// Adds every Int32-convertible value of every result and skips values that cannot be
		/// converted. A single value too large for Int32 returns -1 at once.
		/// </summary>
		private static int CalculateSum(IEnumerable<IAdmSearchResult> items, string columnId)
		{
			int sum = 0;

			foreach( IAdmSearchResult searchResult in items )
			{
				object[] obj = GetValueFromSearchResult(searchResult, columnId);
				if( obj != null )
				{
					foreach( object o in obj )
					{
						try
						{
							int val = Convert.ToInt32(
								o, CultureInfo.InvariantCulture);
							sum += val;
						}
						catch( OverflowException )
						{
							return -1;
						}
						catch( FormatException )
						{
						}
						catch( InvalidCastException )
						{
						}
					}
				}
			}

			return sum;
		}

		/// <summary>
		/// With empty set to true, counts results whose property is absent or has no values; with
		/// false, counts all other results. The two counts therefore always add up to the number of
		/// results.
		/// </summary>
		private static int CalculateEmptyValues(IEnumerable<IAdmSearchResult> items,
			string columnId, bool empty)
		{
			int emptyCount = 0;

			foreach( IAdmSearchResult searchResult in items )
			{
				object[] obj = GetValueFromSearchResult(searchResult, columnId);

				if( empty )
				{
					if( obj == null || obj.Length == 0 )
					{
						emptyCount++;
					}
				}
				else
				{
					if( obj != null && obj.Length > 0 )
					{
						emptyCount++;
					}
				}
			}

			return emptyCount;
		}

		/// <summary>
		/// Tallies how often each value occurs across all results, including repeats within one
		/// result. Unique mode returns the number of distinct values seen exactly once, and
		/// non-unique mode returns the total occurrences of values seen more than once. For
		/// example, values A, A, B give 1 in unique mode and 2 in non-unique mode.
		/// </summary>
		private int CalculateUniqueValues(IEnumerable<IAdmSearchResult> items,
			string columnId, bool unique)
		{
			Dictionary<IADsPropertyValue, int> table =
				new Dictionary<IADsPropertyValue, int>(
				AdsPropertyValueEqualityComparer.Instance);
#pragma warning disable CS0618
			Syntax syntax = AdmReportHelper.GetColumnSyntax(Column);
#pragma warning restore CS0618
			ADSTYPEENUM valueType = syntax.AdsType.Type;

			foreach( IAdmSearchResult searchResult in items )
			{
				object[] obj = GetValueFromSearchResult(searchResult, columnId);
				if( obj != null )
				{
					foreach( object o in obj )
					{
						// A value that does not convert to the column syntax is keyed by its
						// display text as a case-ignoring string, so it still groups with other
						// values that have the same text.
						ADSTYPEENUM oType = valueType;
						object val = TryConvertValue(o, syntax);
						if( val == null )
						{
							val = syntax.ToString(o, LocalizationContext.Current);
							oType = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
						}
						AdsPropertyValue propVal = new AdsPropertyValue(val, oType);
						if( table.ContainsKey(propVal) )
						{
							table[propVal]++;
						}
						else
						{
							table.Add(propVal, 1);
						}
					}
				}
			}

			int count = 0;
			foreach( KeyValuePair<IADsPropertyValue, int> p in table )
			{
				if( unique )
				{
					if( p.Value == 1 )
					{
						count++;
					}
				}
				else
				{
					if( p.Value > 1 )
					{
						count += p.Value;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Counts results that have at least one value in the inclusive range from the resolved
		/// minimum to the resolved maximum; a null bound leaves that side open. When both bounds
		/// are unset, every item counts, including items without the property.
		/// </summary>
		private int CalculateValuesInRange(IEnumerable<IAdmSearchResult> items,
			string columnId, IAdmReportArguments arguments, IAdmExecutionLogEntryCollection log)
		{
			if( MinValue == null && MaxValue == null )
			{
				return items.Count();
			}

			// Resolve min & max value references
			object[] min_max = new object[] { MinValue, MaxValue };
			object[] resolvedMinMax = ResolveValueReferences(min_max, arguments, log);

			// A bound that was replaced during resolution by an empty string leaves the range
			// undefined, so nothing counts. The reference comparison detects whether resolution
			// replaced the original object.
			for( int i = 0; i < min_max.Length; i++ )
			{
				if( min_max[i] != null && min_max[i] != resolvedMinMax[i] &&
					String.IsNullOrEmpty((string)resolvedMinMax[i]) )
				{
					return 0;
				}
			}

			// Convert min & max values to corresponding AD syntax and type
#pragma warning disable CS0618
			Syntax syntax = AdmReportHelper.GetColumnSyntax(Column);
#pragma warning restore CS0618
			IComparer comparer;

#pragma warning disable CS0618
			// Timestamp and Date columns compare through the large-integer timestamp comparer; all
			// other syntaxes use their own comparer.
			if( syntax.Type == Syntax.Timestamp.Type || syntax.Type == Syntax.Date.Type )
#pragma warning restore CS0618
			{
				comparer = AdsLargeIntegerComparer.InstanceTimestamp;
			}
			else
			{
				comparer = syntax.AdsType.Comparer;
			}

			object[] convertedMinMax = new object[resolvedMinMax.Length];

			for( int i = 0; i < resolvedMinMax.Length; i++ )
			{
				// Convert min /max value to AD syntax
				object convertedValue;
				// Stored values use the lenient TryConvertValue, but a bound that fails conversion
				// is logged as an error with its HRESULT and makes the result 0.
				try
				{
					convertedValue = ConvertValue(resolvedMinMax[i], syntax);
				}
				catch( Exception x )
				{
					if( log != null )
					{
						AdmExecutionLogEntry entry = new AdmExecutionLogEntry(
							ExceptionHelper.ExtractHResult(x),
							MessageType.Error, x.Message, String.Empty);
						log.Add(entry);
					}
					return 0;
				}

				convertedMinMax[i] = convertedValue;
			}

			object minValue = convertedMinMax[0];
			object maxValue = convertedMinMax[1];

			// Count values of specified properties that belong to
			// the range of min & max values
			int count = 0;

			foreach( IAdmSearchResult searchResult in items )
			{
				// Once a bound is set, a result with no value for the column never counts.
				object[] obj = GetValueFromSearchResult(searchResult, columnId);
				if( obj != null )
				{
					bool found = false;
					foreach( object o in obj )
					{
						object trueVal = TryConvertValue(o, syntax);
						if( trueVal != null &&
							(minValue == null || comparer.Compare(trueVal, minValue) >= 0) &&
							(maxValue == null || comparer.Compare(trueVal, maxValue) <= 0) )
						{
							found = true;
							break;
						}
					}

					if( found )
					{
						count++;
					}
				}
			}

			return count;
		}

		/// <summary>
		/// Wraps a single value in a one-element array so that single values and min/max pairs
		/// share the resolution logic below.
		/// </summary>
		private static object ResolveValueReferences(object value,
			IAdmReportArguments arguments, IAdmExecutionLogEntryCollection log)
		{
			object[] values = ResolveValueReferences(new object[] { value }, arguments, log);
			return values[0];
		}

		/// <summary>
		/// Returns a copy in which each non-empty string containing the value-reference delimiter
		/// is replaced by its resolved form, and every other entry is unchanged. Null input returns
		/// null, and when the arguments have no recipient the input array itself is returned.
		/// </summary>
		private static object[] ResolveValueReferences(object[] values,
			IAdmReportArguments arguments, IAdmExecutionLogEntryCollection log)
		{
			if( values == null )
			{
				return null;
			}
			if( arguments == null )
			{
				throw new ArgumentNullException("arguments");
			}
			if( arguments.Recipient == null )
			{
				return values;
			}

			IAdmReportArguments try_resolve_arguments = null;

			object[] resolvedValues = (object[])values.Clone();

			for( int i = 0; i < values.Length; i++ )
			{
				string s = values[i] as string;
				if( String.IsNullOrEmpty(s) ||
					ValueReferenceExpression.ContainsValueReferencesDelimiter(s) == false )
				{
					continue;
				}

				// The arguments' own references are resolved lazily, at most once per call and
				// only when some value needs them. Their resolution errors are written to the log
				// as warnings.
				if( try_resolve_arguments == null )
				{
					string[] resolveErrors;
					try_resolve_arguments = arguments.ResolveValueReferences(
						out resolveErrors);
					if( log != null && resolveErrors != null && resolveErrors.Length > 0 )
					{
						foreach( string resolveError in resolveErrors )
						{
							AdmExecutionLogEntry entry = new AdmExecutionLogEntry(
								1, MessageType.Warning, resolveError, null);
							log.Add(entry);
						}
					}
				}

				ResolveValueReferenceContext context =
					new ResolveReportValueReferenceContext(try_resolve_arguments);

				// A new helper for each value keeps its Warnings limited to the resolution of that
				// one value.
				ValueReferencesHelper helper = new ValueReferencesHelper(
				Resources.Strings.ErrorInvalidReferenceInChartItemValCalcTemplate,
				Resources.Strings.ErrorInvalidReferencesInChartItemValCalcTemplate, null);

				resolvedValues[i] = helper.ResolveValueReference(s, context);

				if( log != null )
				{
					string[] warnings = helper.Warnings;
					if( warnings != null && warnings.Length > 0 )
					{
						foreach( string warning in warnings )
						{
							AdmExecutionLogEntry entry = new AdmExecutionLogEntry(
								1, MessageType.Warning, warning, null);
							log.Add(entry);
						}
					}
				}
			}

			return resolvedValues;
		}

		private static object ConvertValue(object value, Syntax syntax)
		{
			if( value == null )
			{
				return null;
			}

			return syntax.FromAny(value, LocalizationContext.Current);
		}

		/// <summary>
		/// Any exception from conversion becomes null, so callers treat a null return as 'not
		/// convertible' and either fall back or skip the value.
		/// </summary>
		private static object TryConvertValue(object value, Syntax syntax)
		{
			try
			{
				return ConvertValue(value, syntax);
			}
			catch( Exception )
			{
			}

			return null;
		}

		/// <summary>
		/// Returns null for a null result, a missing property or an empty value list, so callers
		/// can check a single null for 'no value'. The objectClass column is answered from the
		/// result's object type rather than from a property.
		/// </summary>
		private static object[] GetValueFromSearchResult(IAdmSearchResult searchResult,
			string columnId)
		{
			if( searchResult == null )
			{
				return null;
			}

			if( String.Equals(columnId, "objectClass", StringComparison.OrdinalIgnoreCase) )
			{
				return new object[] { searchResult.ObjectType };
			}

			if( searchResult.ContainsProperty(columnId) == false )
			{
				return null;
			}

			object[] value = (object[])searchResult.GetPropertyByName(columnId).Values;
			if( value != null && value.Length == 0 )
			{
				return null;
			}

			return value;
		}

#region Helper methods to handle AD properties correctly
		/// <summary>
		/// Invokes specific actions for the flag <see cref="ADS_USER_FLAG.ADS_UF_PASSWD_CANT_CHANGE"/>
		/// and the 'user must change password' flag
		/// </summary>
		/// <param name="val">Original value.</param>
		/// <param name="searchResult">Search result.</param>
		/// <param name="flagsToFix">Flags to fix.</param>
		/// <returns>The 'fixed' flag.</returns>
		private static int FixAccountOptionsFlag(int val,
			IAdmSearchResult searchResult, int flagsToFix)
		{
			bool fixPasswordCanNotChange =
				(flagsToFix & (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE) != 0;
			bool fixUserMustChangePassword =
				(flagsToFix & userMustChangePasswordFlag) != 0;

			if( fixPasswordCanNotChange == false && fixUserMustChangePassword == false )
			{
				return val;
			}

			// Binding to an object is an expensive operation thus
			// we check is there any need to bind at first instead of just binding
			AdmSearchResult sr = AdmSearchResult.ToAdmSearchResult(searchResult);
			// A result without an ADS path cannot be bound, so its value is returned unchanged.
			if( sr.AdsPath == null )
			{
				return val;
			}

			// The bound object supplies the attributes read below. A COM error equal to the
			// HRESULT built from errorDsNoAttributeOrValue leaves the bit as it is, and any other
			// COM error propagates.
			IAdmObject user = AdmObjectBinder.BindToObject(sr, null, false);

			if( fixPasswordCanNotChange )
			{
				try
				{
					// The bit is set or cleared to match the adm-CanNotChangePassword value read
					// from the object.
					bool canNotChange = (bool)((IADs)user).Get("adm-CanNotChangePassword");
					if( canNotChange )
					{
						val |= (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE;
					}
					else
					{
						val &= ~(int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE;
					}
				}
				catch( COMException x )
				{
					if( x.ErrorCode != ComHresult.FromWin32(errorDsNoAttributeOrValue) )
					{
						throw;
					}
				}
			}

			if( fixUserMustChangePassword )
			{
				bool userMustChangePassword = false;
				if( (val & (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) == 0 )
				{
					// If password is not set to 'never expires', we need to check the pwdLastSet
					// attribute of the user and if it is equal to zero (which means that password
					// has expired, i.e. user must change password) we need to set the
					// 'user must change password' flag
					try
					{
						IADsLargeInteger pwdLastSet = (IADsLargeInteger)((IADs)user).Get("pwdLastSet");
						if( pwdLastSet.LowPart == 0 && pwdLastSet.HighPart == 0 )
						{
							userMustChangePassword = true;
						}
					}
					catch( COMException x )
					{
						if( x.ErrorCode != ComHresult.FromWin32(errorDsNoAttributeOrValue) )
						{
							throw;
						}
					}
				}

				// The sign bit is set only when the password can expire and pwdLastSet is zero; it
				// is cleared when the password never expires or when pwdLastSet is nonzero or
				// absent.
				if( userMustChangePassword )
				{
					val |= userMustChangePasswordFlag;
				}
				else
				{
					unchecked
					{
						val &= ~userMustChangePasswordFlag;
					}
				}
			}

			return val;
		}
#endregion

		/// <summary>
		/// Column collection from the constructor, used only to resolve the column identifier when
		/// reading XML.
		/// </summary>
		private IAdmReportColumns columns;
		private object column;
		private ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM type;
		private object specificValue;
		private int specificValueMask;
		private ADM_LOGICALOPERATION_ENUM specificValueLogicalOperator;
		private object minValue;
		private object maxValue;

		/// <summary>
		/// The highest bit of an Int32, used as the 'user must change password' flag in
		/// userAccountControl masks and values.
		/// </summary>
		private const int userMustChangePasswordFlag = int.MinValue;
		/// <summary>
		/// Win32 code that is converted to an HRESULT and compared with COM errors from reading
		/// attributes on the bound object.
		/// </summary>
		private const int errorDsNoAttributeOrValue = 8202;

		#region Xml serialization
		/// <summary>
		/// Written as the version attribute of every serialized calculator.
		/// </summary>
		private const string currentXmlVersion = "1.0";
		private const string xmlAttributeColumn = "column";
		private const string xmlAttributeType = "type";
		private const string xmlAttributeSpecificValueMask = "specificValueMask";
		/// <summary>
		/// ReadXml and WriteXml both use these names, so changing one changes the persisted format
		/// that both sides must agree on.
		/// </summary>
		private const string xmlAttributeSpecificValueLogicalOperator = "specificValueLogOperator";
		private const string xmlElementSpecificValue = "specificValue";
		private const string xmlElementMinValue = "minValue";
		private const string xmlElementMaxValue = "maxValue";
		#endregion
	}
}
