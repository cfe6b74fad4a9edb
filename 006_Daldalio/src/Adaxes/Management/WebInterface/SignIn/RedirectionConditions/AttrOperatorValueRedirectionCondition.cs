/*
 * Decides whether the signed-in user's value of one directory attribute satisfies a stored
 * comparison, as one kind of sign-in redirection condition. Operator, value and case flag reach
 * the object either through XML attributes or through FromDto, and ToDto converts them back for
 * the client. IsConditionMet reads every value of the attribute from the user and runs TestImpl on
 * each, combining the results differently for negated and plain operators. TestImpl first settles
 * the cases where either side is missing. It then sends the string ADSI types to the string
 * overload and all other types to the type's equality comparer or ordering. Before comparing, DN
 * values written as "<GUID=...>" are turned into the target object's DN.
 */
using Daldalio.Adaxes.Directory.Schema;
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

namespace Daldalio.Adaxes.Management.WebInterface.SignIn.RedirectionConditions
{
	public class AttrOperatorValueRedirectionCondition : RedirectionConditionBase
	{
		/// <summary>
		/// Used both to read the user's values and to look up the attribute's schema syntax in
		/// ToDto and FromDto; when null or empty, IsConditionMet treats the user as having no
		/// values.
		/// </summary>
		private string attributeName;

		private ADM_COMPARISONOPERATOR_ENUM comparisonOperator;

		/// <summary>
		/// Condition value; null means no value is set, and TestImpl gives that case its own rules.
		/// </summary>
		private IADsPropertyValue val;

		private bool caseSensitive = false;

		[XmlAttribute(AttributeName = "attributeName")]
		public string AttributeName
		{
			get { return attributeName; }
			set { attributeName = value; }
		}

		[XmlIgnore]
		public ADM_COMPARISONOPERATOR_ENUM ComparisonOperator
		{
			get { return comparisonOperator; }
			set { comparisonOperator = value; }
		}

		[XmlIgnore]
		public IADsPropertyValue Value
		{
			get { return val; }
			set { val = value; }
		}

		[XmlAttribute("caseSensitive")]
		public bool CaseSensitive
		{
			get { return caseSensitive; }
			set { caseSensitive = value; }
		}

		/// <summary>
		/// XML form of ComparisonOperator, which is itself XmlIgnore; the cast back is not
		/// range-checked, so an unknown number falls through to false in both TestImpl overloads.
		/// </summary>
		[XmlAttribute("comparisonOperator")]
		public int ComparisonOperatorInternal
		{
			get { return (int)comparisonOperator; }
			set { comparisonOperator = (ADM_COMPARISONOPERATOR_ENUM)value; }
		}

		/// <summary>
		/// The getter casts val to AdsPropertyValue, so it relies on Value holding that concrete
		/// type, as the setter here and FromDto create.
		/// </summary>
		[XmlAttribute("value")]
		public string ValueInternal
		{
			get { return AdsPropertyValue.Serialize((AdsPropertyValue)val); }
			set { val = AdsPropertyValue.Deserialize(value); }
		}

		/// <summary>
		/// Tests one user value against the condition; objVal is null when the user has no value
		/// for the attribute.
		/// </summary>
		private bool TestImpl(object objVal)
		{
			IADsPropertyValue condVal = Value;
			ADM_COMPARISONOPERATOR_ENUM compOp = ComparisonOperator;

			// With no user value, negated operators and Empty pass. Otherwise the result is true
			// only when no condition value is set either and the operator is not NotEmpty, so
			// Equal with both sides null is true and NotEmpty is false.
			if (objVal == null)
			{
				switch (compOp)
				{
					case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL:
					case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH:
					case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH:
					case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY:
					case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN:
					case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTMATCHREGEXP:
						return true;
				}

				return condVal == null &&
					compOp != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY;
			}

			// The user has a value but the condition has none: only NotEmpty passes, and Empty and
			// every comparison fail.
			if (condVal == null)
			{
				switch (compOp)
				{
					case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY:
						return false;
					case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY:
						return true;
				}

				return false; // in other cases
			}

			// A user value that does not fit the condition value's ADSI type fails for every
			// operator, negated ones included.
			AdsType condValueAdsType = AdsType.GetAdsType(condVal.ADsType);
			if (!condValueAdsType.IsTypeSuitable(objVal))
				return false;

			// The four string ADSI types use the string overload, which supports prefix, suffix,
			// substring, regex and the CaseSensitive flag; the switch below only knows equality,
			// emptiness and ordering.
			object actualVal = AdsPropertyValue.ExtractValue(condVal, false);
			if (condVal.ADsType == ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING ||
				condVal.ADsType == ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING ||
				condVal.ADsType == ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING ||
				condVal.ADsType == ADSTYPEENUM.ADSTYPE_NUMERIC_STRING)
			{
				return TestImpl(objVal.ToString(),
					actualVal.ToString());
			}

			if (condVal.ADsType == ADSTYPEENUM.ADSTYPE_DN_STRING)
			{
				// We have to convert values of some attributes (<GUID=...>) to DN before comparing
				actualVal = ConvertToDNValue(actualVal);
			}

			// For non-string types, StartWith, Contain, regex and their negations are not handled
			// and reach the final false.
			switch (ComparisonOperator)
			{
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL:
					return condValueAdsType.EqualityComparer.Equals(objVal,
						actualVal);

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL:
					return !condValueAdsType.EqualityComparer.Equals(objVal,
						actualVal);

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY:
					// objVal is known to be non-null here, so Empty fails and NotEmpty passes.
					return false;

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY:
					return true;

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_LESSOREQUAL:
					try
					{
						// A comparer that cannot order the two values throws ArgumentException,
						// which counts as not met rather than propagating.
						return CompareValues(objVal, actualVal, condValueAdsType) <= 0;
					}
					catch (ArgumentException)
					{
						return false;
					}

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_GREATEROREQUAL:
					try
					{
						return CompareValues(objVal, actualVal, condValueAdsType) >= 0;
					}
					catch (ArgumentException)
					{
						return false;
					}
			}

			return false;
		}

		/// <summary>
		/// If input is a string with a special prefix (i.e. "&lt;GUID=...&gt;"), 
		/// converts it to an object's distinguished name value.
		/// Otherwise, returns the input value.
		/// </summary>
		private object ConvertToDNValue(object input)
		{
			string inputStr = input as string;
			if (inputStr == null)
			{
				return input;
			}

			// Any exception while binding or reading the DN is swallowed, and the raw "<GUID=...>"
			// string is returned and compared as is.
			try
			{
				// A special path can be used for attributes without target (l in schema) link
				if (inputStr.StartsWith("<GUID="))
				{
					var targetObject = AdmObjectBinder.BindToObject(
						new AdsPath(null, inputStr), null, false) as IAdmObject;

					return targetObject.ObjectInfo.DN.ToString();
				}
			}
			catch (Exception)
			{ }

			return inputStr;
		}

		/// <param name="adsType">Normally its type's <see cref="AdsType.EqualityComparer"/>
		/// also implements the <see cref="System.Collections.IComparer"/> interface. Otherwise, the
		/// default comparer is used.</param>
		private static int CompareValues(object objectValue, object conditionValue,
			AdsType adsType)
		{
			// Returns negative, zero or positive as the user value sorts before, equal to or after
			// the condition value; the caller maps this to <= or >=.
			System.Collections.IComparer typeComparer = adsType.EqualityComparer
				as System.Collections.IComparer;

			// Comparer.DefaultInvariant compares IComparable values culture-invariantly and throws
			// ArgumentException when neither value implements IComparable.
			if (typeComparer == null)
				typeComparer = System.Collections.Comparer.DefaultInvariant;

			return typeComparer.Compare(objectValue, conditionValue);
		}

		/// <summary>
		/// Compares two strings under the operator. When both sides are null or empty, every
		/// operator fails, even Equal and Empty: "" Equal "" is false.
		/// </summary>
		private bool TestImpl(string objVal, string conditionVal)
		{
			if (string.IsNullOrEmpty(objVal) && string.IsNullOrEmpty(conditionVal))
			{
				return false;
			}

			// With CaseSensitive off, "Sales" Equal "sales" is true; either way the comparison
			// follows the current culture.
			StringComparison comparison = CaseSensitive
				? StringComparison.CurrentCulture
				: StringComparison.CurrentCultureIgnoreCase;

			switch (ComparisonOperator)
			{
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL:
					if (string.Compare(objVal, conditionVal, comparison) == 0)
					{
						return true;
					}
					break;

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL:
					if (string.Compare(objVal, conditionVal, comparison) != 0)
					{
						return true;
					}
					break;

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_STARTWITH:
					// An empty conditionVal matches any non-null objVal for StartWith, EndWith and
					// Contain, since every string starts with, ends with and contains "".
					if (objVal != null && objVal.StartsWith(conditionVal, comparison))
					{
						return true;
					}
					break;

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH:
					if (objVal != null && !objVal.StartsWith(conditionVal, comparison))
					{
						return true;
					}
					break;

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_ENDWITH:
					if (objVal != null && objVal.EndsWith(conditionVal, comparison))
					{
						return true;
					}
					break;

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH:
					if (objVal != null && !objVal.EndsWith(conditionVal, comparison))
					{
						return true;
					}
					break;

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY:
					if (string.IsNullOrEmpty(objVal))
					{
						return true;
					}
					break;

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY:
					if (!string.IsNullOrEmpty(objVal))
					{
						return true;
					}
					break;

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_CONTAIN:
					if (objVal != null && objVal.IndexOf(conditionVal, comparison) != -1)
					{
						return true;
					}
					break;

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN:
					if (objVal != null && objVal.IndexOf(conditionVal, comparison) == -1)
					{
						return true;
					}
					break;

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_MATCHREGEXP:
					// Regex matching is always culture-invariant, with IgnoreCase added when
					// CaseSensitive is off. A null objVal is matched as "", and an invalid pattern
					// in conditionVal throws ArgumentException from Regex.IsMatch, which is not
					// caught here.
					var regexOptions = System.Text.RegularExpressions.RegexOptions.CultureInvariant;
					if (!CaseSensitive)
						regexOptions |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;

					if (System.Text.RegularExpressions.Regex.IsMatch(objVal ?? string.Empty, conditionVal, regexOptions))
					{
						return true;
					}
					break;

				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTMATCHREGEXP:
					// regexOptions is declared in the MatchRegExp section and shares the switch
					// scope, so it is reset here rather than declared again.
					regexOptions = System.Text.RegularExpressions.RegexOptions.CultureInvariant;
					if (!CaseSensitive)
						regexOptions |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;

					if (!System.Text.RegularExpressions.Regex.IsMatch(objVal ?? string.Empty, conditionVal, regexOptions))
					{
						return true;
					}
					break;
			}

			return false;
		}

		public override RedirectionConditionType ConditionType
		{
			get { return RedirectionConditionType.PropertyRelationValue; }
		}

		/// <summary>
		/// Builds the client DTO, converting Value through the attribute's schema syntax (Unknown
		/// when the attribute is not in the schema). With no Value, or if the conversion throws,
		/// the DTO carries a CaseIgnoreString type with a null value.
		/// </summary>
		internal override RedirectionConditionDtoBase ToDto()
		{
			DirectoryValueDto attributeValue;

			if (Value != null)
			{
				try
				{
					var value = AdsPropertyValue.ExtractValue(Value, false);

					var syntax = ServiceDirectorySchemaProvider.Schema.TryGetAttributeType(AttributeName)?.Syntax ?? Syntax.Unknown;
					attributeValue = Models.Directory.DirectoryPropertyValueConverter.ToDto(value, syntax.Type);
				}
				catch (Exception)
				{
					attributeValue = new DirectoryValueDto
					{
						Type = DirectoryValueType.CaseIgnoreString,
						Value = null,
					};
				}
			}
			else
			{
				attributeValue = new DirectoryValueDto
				{
					Type = DirectoryValueType.CaseIgnoreString,
					Value = null,
				};
			}

			return new AttrOperatorValueRedirectionConditionDto()
			{
				Id = Id,
				AttributeName = AttributeName,
				Operator = ComparisonOperator,
				Value = attributeValue.Value,
				ValueType = attributeValue.Type,
				CaseSensitive = CaseSensitive,
			};
		}

		/// <summary>
		/// The cast throws InvalidCastException for any other DTO type. A null source value leaves
		/// the current Value unchanged. Otherwise the ADSI type comes from the schema syntax or,
		/// for an unknown attribute, is inferred from the converted value.
		/// </summary>
		internal override void FromDto(RedirectionConditionDtoBase dto)
		{
			var source = (AttrOperatorValueRedirectionConditionDto)dto;

			AttributeName = source.AttributeName;
			ComparisonOperator = source.Operator;

			if (source.Value != null)
			{
				var syntax = ServiceDirectorySchemaProvider.Schema.TryGetAttributeType(AttributeName)?.Syntax;
				var value = Models.Directory.DirectoryPropertyValueConverter.FromDto(new DirectoryValueDto
				{
					Value = source.Value,
					Type = source.ValueType,
				}, syntax?.Type ?? SyntaxType.Unknown, null);

				var adsType = syntax?.AdsType.Type ?? Daldalio.Adaxes.Adsi.AdsType.GetAdsType(value).Type;
				Value = new AdsPropertyValue(value, adsType);
			}

			CaseSensitive = source.CaseSensitive;
		}

		internal override bool IsConditionMet(AccessToken accessToken)
		{
			if (accessToken == null)
				throw new ArgumentNullException(nameof(accessToken));

			var user = accessToken.GetUser();

			object[] objVals = null;
			// No user, or no attribute name, gives the same result as a user without the
			// attribute.
			if (user != null && !string.IsNullOrEmpty(AttributeName))
			{
				objVals = Daldalio.Adaxes.Adsi.Utils.AdsiHelper.GetAttributeValues<object>(user, AttributeName, false);
			}

			if (objVals == null || objVals.Length == 0)
			{
				return TestImpl(null);
			}

			// Empty and NotEmpty are not in this list, so for them one passing value is enough.
			bool negative = ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL ||
				ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH ||
				ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH ||
				ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN ||
				ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTMATCHREGEXP;
			// Starts at the answer that holds if no value decides otherwise. NotEqual "HR" with
			// values {"IT","HR"} fails on "HR" and returns false, while Equal "HR" with the same
			// values returns true on "HR".
			bool negativeMet = negative;
			foreach (object val in objVals)
			{
				bool matched = TestImpl(val);
				if (negative)
				{
					// If at least one attribute's value doesn't satisfy the
					// condition, the whole condition is not met.
					if (!matched)
					{
						negativeMet = false;
						break;
					}
				}
				else
				{
					// Otherwise one attribute's value that satisfies the condition
					// is enough for the whole condition to be met.
					if (matched)
					{
						negativeMet = true;
						break;
					}
				}
			}

			return negativeMet;
		}
	}
}
