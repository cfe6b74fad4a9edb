using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.BusinessRules
{
	/// <summary>
	/// Base class for conditions that compare an attribute with a value using a comparison operator.
	/// </summary>
	[DirectorySerializable]
	public abstract class AttributeOperatorValueConditionBase
		: ConditionBase, IAdmAttrOperatorValueCondition, IAdmCondition, IValueReferenceHolder
	{
	/// <summary>
	/// The attribute type and value serialization separator.
	/// </summary>
	private const char valueTypeSeparator = ':';


	private string attributeName;
	private ADM_COMPARISONOPERATOR_ENUM comparisonOperator;
	private IADsPropertyValue attributeValue;
	private bool caseSensitive;
	private string objectType;


	#region Construction
	/// <summary>
	/// Initializes a new instance of the <see cref="AttributeOperatorValueConditionBase"/> class.
	/// Default constructor.
	/// </summary>
	protected AttributeOperatorValueConditionBase()
	{
		attributeName = string.Empty;
		comparisonOperator = ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="AttributeOperatorValueConditionBase"/> class
	/// with specified context and pipelined mode flag.
	/// </summary>
	/// <param name="clientContext">Context in which the condition operates.</param>
	/// <param name="pipelined">A value indicating if the condition should operate in pipelined mode.</param>
	protected AttributeOperatorValueConditionBase(ClientContext clientContext, bool pipelined)
		: base(clientContext, pipelined)
	{
		attributeName = string.Empty;
		comparisonOperator = ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="AttributeOperatorValueConditionBase"/> class
	/// with specified comparison operands, context and pipelined mode flag.
	/// </summary>
	/// <param name="attributeName">The name of the attribute to use as the left operand.</param>
	/// <param name="comparisonOperator">The comparison operator to use.</param>
	/// <param name="attributeValue">The attribute value to use as the right operand.</param>
	/// <param name="caseSensitive">A value indicating whether the comparison should be performed case sensitively.</param>
	/// <param name="clientContext">Context in which the condition operates.</param>
	/// <param name="pipelined">A value indicating if the condition should operate in pipelined mode.</param>
	protected AttributeOperatorValueConditionBase(string attributeName,
		ADM_COMPARISONOPERATOR_ENUM comparisonOperator, IADsPropertyValue attributeValue,
		bool caseSensitive, ClientContext clientContext, bool pipelined
		)
		: base(clientContext, pipelined)
	{
		this.attributeName = attributeName;
		this.comparisonOperator = comparisonOperator;
		this.attributeValue = attributeValue;
		this.caseSensitive = caseSensitive;
	}
	#endregion

	#region Properties
	/// <summary>
	/// Gets or sets the name of the attribute to use as the left operand.
	/// </summary>
	[DirectorySerializableMember("adm-AttributeName")]
	public string AttributeName
	{
		get { return attributeName; }
		set { attributeName = value; }
	}
	
	/// <summary>
	/// Gets or sets the comparison operator to use.
	/// </summary>
	[DirectorySerializableMember("adm-ComparisonOperator")]
	public ADM_COMPARISONOPERATOR_ENUM ComparisonOperator
	{
		get { return comparisonOperator; }
		set { comparisonOperator = value; }
	}
	
	/// <summary>
	/// Gets or sets the value to use as the right operand.
	/// </summary>
	public IADsPropertyValue Value
	{
		get { return attributeValue; }
		set { attributeValue = value; }
	}

	/// <summary>
	/// Gets or sets a value indicating whether the comparison should be performed case sensitively.
	/// </summary>
	[DirectorySerializableMember("adm-ValueCaseSensitive")]
	public bool CaseSensitive
	{
		get { return caseSensitive; }
		set { caseSensitive = value; }
	}

	/// <summary>
	/// Gets or sets the value of the <b>adm-ObjectType</b> attribute.
	/// </summary>
	[DirectorySerializableMember("adm-ObjectType")]	
	public string ObjectType
	{
		get { return objectType; }
		set { objectType = value; }
	}
	#endregion
	/// <summary>
	/// Checks if any of the specified values meets the condition.
	/// </summary>
	/// <param name="values">Array of values.</param>
	/// <returns>The result of condition verification.</returns>
	protected bool Test(object[] values)
	{
		// An absent or empty attribute is tested once as null, so IsNotSet and the negative
		// operators can still succeed on an object that has no value.
		if (values == null || values.Length == 0)
		{
			return TestImpl(null);
		}

		// Negative operators must hold for every value; positive ones need only one matching
		// value. For values "a" and "b" with Equal "b" the result is true, while with NotEqual "b"
		// it is false because "b" fails.
		bool negativeOperator =
			(ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL
			|| ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH
			|| ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH
			|| ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN
			|| ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTMATCHREGEXP
			);

		// The starting result is the answer when every value passes a negative test or no value
		// passes a positive one.
		bool result = negativeOperator;
		foreach (object val in values)
		{
			bool valTest = TestImpl(val);
			if (negativeOperator)
			{
				if (valTest)
				{
					continue;
				}

				result = false;
				break;
			}
			else
			{
				if (valTest)
				{
					result = true;
					break;
				}
			}
		}

		return result;
	}

	private bool TestImpl(object value)
	{
		IADsPropertyValue condValue = Value;
		ADM_COMPARISONOPERATOR_ENUM op = ComparisonOperator;

		if (value == null)
		{
			if (op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY)
			{
				return true;
			}

			// A missing value counts as not equal to, not starting with, not including and not
			// matching any configured value.
			if (op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL
				|| op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH
				|| op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH
				|| op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN
				|| op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTMATCHREGEXP
				)
			{
				return true;
			}

			// With no value on either side, every operator except IsSet and the negative ones
			// succeeds, so Equal with no configured value matches an unset attribute.
			return condValue == null && op != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY;
		}
		else if (condValue == null)
		{
			switch (op)
			{
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY:
					return false;
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY:
					return true;
				default:
					return false;
			}
		}

		// Get the ADsType for condition value property
		AdsType conditionValueAdsType = AdsType.GetAdsType(condValue.ADsType);
		
		// A value whose runtime type does not fit the configured ADs type fails every operator
		// here, including IsSet and the negative ones.
		if (!conditionValueAdsType.IsTypeSuitable(value))
		{
			// If the ADsType for value property does not suit the type of actual value,
			// then the actual value does not meet the test condition.
			return false;
		}

		// Extract the condision value from the IADsPropertyValue object.
		object conditionValue = AdsPropertyValue.ExtractValue(condValue, false);

		// String values are compared with the string operators.
		if (condValue.ADsType == ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING
			|| condValue.ADsType == ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING
			|| condValue.ADsType == ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING
			|| condValue.ADsType == ADSTYPEENUM.ADSTYPE_NUMERIC_STRING
			)
		{
			// String-typed configured values take the text path, so StartWith, Includes, Match and
			// the others are only evaluated there; the switch below has no case for them and
			// returns false.
			return TestImpl(
				value.ToString(),
				conditionValue.ToString()
				);
		}
		
		switch (ComparisonOperator)
		{
			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL:
				// Date attributes compare only the local calendar day, so two times on the same
				// day are equal.
				if (!IsDateProperty())
				{
					return conditionValueAdsType.EqualityComparer.Equals(value, conditionValue);
				}
				return EqualsDateValues(value, conditionValue, conditionValueAdsType);
				
			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL:
				if (!IsDateProperty())
				{
					return !conditionValueAdsType.EqualityComparer.Equals(value, conditionValue);
				}
				return !EqualsDateValues(value, conditionValue, conditionValueAdsType);
				
			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY:
				return false;
				
			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY:
				return true;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_LESSOREQUAL:
				// The comparer can throw ArgumentException for values it cannot order; that is
				// treated as not meeting the condition.
				try
				{
					return CompareValues(value, conditionValue, conditionValueAdsType) <= 0;
				}
				catch (ArgumentException)
				{
					return false;
				}

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_GREATEROREQUAL:
				try
				{
					return CompareValues(value, conditionValue, conditionValueAdsType) >= 0;
				}
				catch (ArgumentException)
				{
					return false;
				}

			default:
				return false;
		}
	}

	private static int CompareValues(object value, object conditionValue, AdsType adsType)
	{
		// The type's equality comparer is used for ordering when it also implements IComparer;
		// otherwise invariant-culture default ordering applies.
		var comparer = adsType.EqualityComparer as IComparer ?? Comparer.DefaultInvariant;
		return comparer.Compare(value, conditionValue);
	}

	private static bool EqualsDateValues(object value, object conditionValue, AdsType adsType)
	{
		if (value == null || conditionValue == null) return false;

		// Large integers carry file times; other date syntaxes arrive as DateTime, and the cast
		// throws if they do not.
		if (adsType.Type == ADSTYPEENUM.ADSTYPE_LARGE_INTEGER)
		{
			return EqualsDateValues(
				(IADsLargeInteger)value,
				(IADsLargeInteger)conditionValue
				);
		}
		return EqualsDateValues((DateTime)value, (DateTime)conditionValue);
	}

	private static bool EqualsDateValues(IADsLargeInteger value, IADsLargeInteger conditionValue)
	{
		// Identical raw values match first, so two "never" or two "unspecified" markers still
		// count as equal before the special cases below rule them out.
		if (value.Equals(conditionValue))
		{
			return true;
		}

		if (AdsLargeInteger.IsNever(value) || AdsLargeInteger.IsNever(conditionValue))
		{
			return false;
		}

		if (AdsLargeInteger.IsUnspecified(value) || AdsLargeInteger.IsUnspecified(conditionValue))
		{
			return false;
		}

		return EqualsDateValues(AdsiConvert.ToDateTime(value), AdsiConvert.ToDateTime(conditionValue));
	}

	private static bool EqualsDateValues(DateTime value, DateTime conditionValue)
	{
		// Both sides are moved to local time before taking the date, so the server's time zone
		// decides which day a UTC instant falls on.
		value = value.ToLocalTime();
		conditionValue = conditionValue.ToLocalTime();

		return value.Date == conditionValue.Date;
	}

	private bool TestImpl(string value, string conditionValue)
	{
		// If both the attribute value and the value to compare with are empty then the condition is not met
		if (String.IsNullOrEmpty(value) && String.IsNullOrEmpty(conditionValue))
		{
			return false;
		}

		StringComparison cmp = CaseSensitive
			? StringComparison.CurrentCulture
			: StringComparison.CurrentCultureIgnoreCase
			;
		// Patterns ignore culture for case folding, while the other text operators use the current
		// culture.
		RegexOptions regexOptions = RegexOptions.CultureInvariant | (CaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
		switch (ComparisonOperator)
		{
			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL:
				if (string.Compare(value, conditionValue, cmp) == 0)
				{
					return true;
				}

				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL:
				if (string.Compare(value, conditionValue, cmp) != 0)
				{
					return true;
				}

				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_STARTWITH:
				if (value != null && value.StartsWith(conditionValue, cmp))
				{
					return true;
				}

				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH:
				if (value != null && !value.StartsWith(conditionValue, cmp))
				{
					return true;
				}

				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_ENDWITH:
				if (value != null && value.EndsWith(conditionValue, cmp))
				{
					return true;
				}

				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH:
				if (value != null && !value.EndsWith(conditionValue, cmp))
				{
					return true;
				}

				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY:
				if (string.IsNullOrEmpty(value))
				{
					return true;
				}

				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY:
				if (!string.IsNullOrEmpty(value))
				{
					return true;
				}

				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_CONTAIN:
				if (value != null && value.IndexOf(conditionValue, cmp) != -1)
				{
					return true;
				}

				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN:
				if (value != null && value.IndexOf(conditionValue, cmp) == -1)
				{
					return true;
				}

				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_MATCHREGEXP:
				// The configured value is used as a regular expression; an invalid pattern throws
				// ArgumentException out of this method.
				if (value != null && Regex.IsMatch(value, conditionValue, regexOptions))
				{
					return true;
				}

				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTMATCHREGEXP:
				if (value != null && !Regex.IsMatch(value, conditionValue, regexOptions))
				{
					return true;
				}

				break;

			default:
				// An operator not listed here throws instead of returning false, unlike the
				// non-string path.
				throw new InvalidOperationException();
		}

		return false;
	}
	
	#region IValueReferenceHolder Interface methods
	/// <summary>
	/// Resolves value references specified in the condition.
	/// </summary>
	/// <param name="targetObject">The directory object context.</param>
	/// <param name="customRetriever">The object context in which processing value references.</param>
	/// <param name="warnings">Retrieves the warning messages.</param>
	public void ResolveContainedValueReferences(IAdmTop targetObject, IPropertyValueRetriever customRetriever, out string[] warnings)
	{
		if (targetObject == null)
			throw new ArgumentNullException("targetObject");

		var valueType = ADSTYPEENUM.ADSTYPE_UNKNOWN;
		if (attributeValue == null)
		{
			warnings = null;
			return;
		}
		// Only string values can hold value references; anything else is left unchanged.
		var strVal = ((IADsPropertyValue2)attributeValue).GetObjectProperty(ref valueType) as string;
		if (strVal == null)
		{
			warnings = null;
			return;
		}

		ValueReferencesHelper helper = new ValueReferencesHelper(
			Strings.ErrorInvalidValRefConditionTemplate,
			Strings.ErrorInvalidValRefsConditionTemplate,
			Strings.ErrorResolveValRefsEmptyStrTemplate
			);

		strVal = helper.ResolveValueReference(strVal, targetObject, customRetriever);
		warnings = helper.Warnings;

		// A reference that resolves to nothing replaces the value with an unknown-typed null, so
		// the condition then behaves as if nothing were configured.
		if (string.IsNullOrEmpty(strVal))
		{
			attributeValue = new AdsPropertyValue(null, ADSTYPEENUM.ADSTYPE_UNKNOWN);
			return;
		}

		// The resolved text is parsed with the syntax of the compared attribute, so for example a
		// number attribute gets a numeric value rather than a string.
		Syntax syntax = (new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema)
			).DetectSyntax(attributeName);
		object propVal;
		try
		{
			// Try to interpret the string as a native, non-strintg property value
			propVal = syntax.FromAny(
				strVal,
				LocalizationContext.Current
				);
		}
		catch (Exception)
		{
			// Text the syntax cannot parse is kept as a string and compared with the string
			// operators.
			propVal = strVal;
		}

		AdsType valsType = AdsType.GetAdsType(propVal);
		attributeValue = new AdsPropertyValue(propVal, valsType.Type);
	}
	#endregion
	
	#region Overrides
	/// <summary>
	/// Returns a list of property names involved in condition processing.
	/// </summary>
	/// <returns>Array of property names.</returns>
	protected override string[] GetInvolvedProperties()
	{
		return new string[] {AttributeName};
	}

	/// <summary>
	/// Determines whether the specified object
	/// is equal to the current <see cref="AttributeOperatorValueConditionBase"/>.
	/// </summary>
	/// <param name="obj">The System.Object to compare with the current <see cref="AttributeOperatorValueConditionBase"/>.</param>
	/// <returns>True if the specified System.Object is equal to the current <see cref="AttributeOperatorValueConditionBase"/>;
	/// otherwise, false.</returns>
	public override bool Equals(object obj)
	{
		// Only AttributeOperatorValueCondition instances can be equal, even though this is the
		// base class.
		if (!(obj is AttributeOperatorValueCondition objItem))
		{
			return false;
		}

		IADsPropertyValue attributeValue1 = Value;
		IADsPropertyValue attributeValue2 = objItem.Value;
		if (attributeValue1 == null && attributeValue2 != null
			|| attributeValue1 != null && attributeValue2 == null
			)
		{
			return false;
		}

		if (attributeValue1 != null)
		{
			if (attributeValue1.ADsType != attributeValue2.ADsType)
			{
				return false;
			}

			// Values are compared through their type's comparer, because the property value
			// wrappers are distinct objects.
			IEqualityComparer comparer = AdsType.GetAdsType(attributeValue1.ADsType).EqualityComparer;
			object conditionValue1 = AdsPropertyValue.ExtractValue(attributeValue1, false);
			object conditionValue2 = AdsPropertyValue.ExtractValue(attributeValue2, false);
			if (!comparer.Equals(conditionValue1, conditionValue2))
			{
				return false;
			}
		}

		return base.Equals(obj) 
			&& this.ComparisonOperator == objItem.ComparisonOperator
			&& String.Equals(this.AttributeName, objItem.AttributeName, StringComparison.OrdinalIgnoreCase)
			&& this.CaseSensitive == objItem.CaseSensitive
			;
	}

	/// <summary>
	/// Serves as a hash function for a particular type.
	/// </summary>
	/// <returns>A hash code for the current <see cref="AttributeOperatorValueConditionBase"/>.</returns>
	public override int GetHashCode()
	{
		return base.GetHashCode()
			^ ComparisonOperator.GetHashCode()
			^ AttributeName.GetHashCode()
			^ (Value != null ? Value.ADsType.GetHashCode() : 0)
			^ CaseSensitive.GetHashCode()
			;
	}
	#endregion



	/// <summary>
	/// <b>adm-AttributeValue</b> attribute serialization/deserialization property.
	/// </summary>
	[DirectorySerializableMember("adm-AttributeValue")]
	internal string ValueAttr
	{
		get
		{
			if (attributeValue == null)
			{
				return string.Empty;
			}

			AdsType valueAdsType = AdsType.GetAdsType(attributeValue.ADsType);
			// Serialized form is the numeric ADs type, a colon, then the type-specific text; for
			// example type 3 with value "x" gives "3:x".
			return ((int)valueAdsType.Type).ToString(CultureInfo.InvariantCulture)
				+ valueTypeSeparator
				+ valueAdsType.Serialize(AdsPropertyValue.ExtractValue(attributeValue, false))
				;
		}
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				attributeValue = null;
				return;
			}

			int valueTypeDelim = value.IndexOf(valueTypeSeparator);
			// Without a colon the type is inferred from the text itself.
			if (valueTypeDelim == -1)
			{
				// There is no type prefix. Guess the type from the
				// string value.

				// BR rules (in the older versions) did not contain the type of the attribute.
				// So handle the case...
				attributeValue = new AdsPropertyValue(value, AdsType.GetAdsType(value).Type);
				return;
			}

			int valTypeVal;
			// An unknown or unparsable prefix makes the whole text, prefix included, the value, so
			// a string such as "a:b" is kept intact.
			if (!Int32.TryParse(
				value.Substring(0, valueTypeDelim),
				NumberStyles.Number,
				CultureInfo.InvariantCulture,
				out valTypeVal
				)
				|| !Enum.IsDefined(typeof(ADSTYPEENUM), valTypeVal)
				)
			{
				// No value type discovered. Scheme the value as a string.
				attributeValue = new AdsPropertyValue(value, AdsType.GetAdsType(value).Type);
				return;
			}

			// We have the attribute value type and can deserialize the string value
			// Create a corresponding IADsPropertyValue object
			string strVal;
			try
			{
				// The delimiter index is always within the string, so this substring cannot fail;
				// a trailing colon yields an empty value.
				strVal = value.Substring(valueTypeDelim + 1);
			}
			catch (ArgumentOutOfRangeException)
			{
				// The friendlyness of the string isn't guaranteed
				attributeValue = null;
				return;
			}

			ADSTYPEENUM type = (ADSTYPEENUM)valTypeVal;
			AdsType valueAdsType = AdsType.GetAdsType(type);
			attributeValue = new AdsPropertyValue(valueAdsType.Deserialize(strVal), type);
		}
	}

	protected bool IsDateProperty()
	{
		var detector = new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema);
		// Scheduler attributes are treated as dates too, so Equal compares their calendar day.
		return !string.IsNullOrEmpty(AttributeName)
			&& detector.DetectSyntax(AttributeName).Type is SyntaxType.DateTime
					or SyntaxType.Timestamp
					or SyntaxType.AccountExpires;
	}
	
	}
}
