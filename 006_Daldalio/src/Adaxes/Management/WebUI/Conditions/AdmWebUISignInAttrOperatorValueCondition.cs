/*
 * Decides whether a signed-in user passes a condition that compares one attribute of the user's
 * directory object with a stored value using a chosen operator. IsConditionMet reads all values of
 * the attribute and runs TestImpl on each one. TestImpl sends string-typed condition values to a
 * culture-aware text comparison, and other ADSI types to the type's own equality comparer or an
 * ordering comparer. The operator, case sensitivity and value are saved as XML attributes. The
 * value is encoded as its ADSI type number, a colon and the type's own serialized text, so its
 * type can be restored on load.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;

namespace Daldalio.Adaxes.Management.WebUI.Conditions
{
	public class AdmWebUISignInAttrOperatorValueCondition : AdmWebUISignInCondition, IAdmWebUISignInAttrOperatorValueCondition
	{
		private string attributeName;
		private ADM_COMPARISONOPERATOR_ENUM comparisonOperator;
		private IADsPropertyValue val;
		private bool caseSensitive;
		/// <summary>
		/// Separates the numeric ADSI type prefix from the serialized value in ValueInternal. Only
		/// the first colon counts, so the value text may itself contain colons.
		/// </summary>
		private const string valueTypeSeparator = ":";

		[XmlAttribute("attributeName")]
		public string AttributeName
		{
			get { return attributeName; }
			set { attributeName = value; }
		}


		/// <summary>
		/// Not serialized directly; ComparisonOperatorInternal carries it as an integer.
		/// </summary>
		[XmlIgnore]
		public ADM_COMPARISONOPERATOR_ENUM ComparisonOperator
		{
			get { return comparisonOperator; }
			set { comparisonOperator = value; }
		}


		/// <summary>
		/// Persisted through ValueInternal, which keeps the ADSI type alongside the raw value.
		/// </summary>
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


		public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
		{
			get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITION_ATTR_OPERATOR_VALUE; }
		}


		internal override bool IsConditionMet(AccessToken accessToken)
		{
			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}
			IAdmObject user = accessToken.GetUser();
			object[] attributeValues = null;
			if (user != null && !string.IsNullOrEmpty(AttributeName))
			{
				attributeValues = AdsiHelper.GetAttributeValues<object>(user, AttributeName);
			}
			// Each of these cases is treated as a single null value: a user that cannot be
			// resolved, an empty attribute name, or an attribute with no values. EMPTY and every
			// negated operator then pass, as does any other operator except NOTEMPTY when no
			// condition value is set.
			if (attributeValues == null || attributeValues.Length == 0)
			{
				//empty value handling special case
				return TestImpl(null);
			}

			// Negated operators must hold for every value, the rest for at least one. Example:
			// values "alice" and "bob" with NOTEQUAL "bob": "alice" passes, "bob" fails, so the
			// loop stops and returns false. With EQUAL "bob", the second value matches and true is
			// returned.
			bool isStopValue =
					ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL ||
					ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH ||
					ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH ||
					ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN ||
					ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTMATCHREGEXP;
			// Starting result: true for negated operators (no value has failed yet), false for the
			// others (no value has matched yet).
			bool returnValue = isStopValue;
			foreach (object val in attributeValues)
			{
				bool conditionMet = TestImpl(val);
				if (isStopValue)
				{
					if (!conditionMet)
					{
						returnValue = false;
						break;
					}
				}
				else if (conditionMet)
				{
					returnValue = true;
					break;
				}
			}
			return returnValue;
		}


		/// <summary>
		/// Integer form of the operator for XML; the setter casts whatever integer it receives into
		/// the enum.
		/// </summary>
		[XmlAttribute("comparisonOperator")]
		public int ComparisonOperatorInternal
		{
			get { return (int)comparisonOperator; }
			set { comparisonOperator = (ADM_COMPARISONOPERATOR_ENUM)value; }
		}


		[XmlAttribute("value")]
		public string ValueInternal
		{
			get
			{
				string val;
				if (this.val == null)
				{
					val = null;
				}
				else
				{
					// Example: a case-ignore string "Sales" is written as its type number, then
					// ":", then whatever that type's Serialize returns for "Sales".
					AdsType adsType = AdsType.GetAdsType(this.val.ADsType);

					string typeIndex = ((int)adsType.Type).ToString(CultureInfo.InvariantCulture);

					object rawVal = AdsPropertyValue.ExtractValue(this.val, false);
					val = typeIndex + valueTypeSeparator + adsType.Serialize(rawVal);
				}
				return val;
			}
			set
			{
				// Null or empty text clears the value, which TestImpl treats as having no
				// condition value.
				if (string.IsNullOrEmpty(value))
				{
					this.val = null;
					return;
				}
				int separatorIndex = value.IndexOf(valueTypeSeparator, StringComparison.Ordinal);
				// Text without a colon is taken as a plain case-ignore string, so "Sales" loads as
				// exactly "Sales".
				if (separatorIndex == -1)
				{
					this.val = new AdsPropertyValue(value, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING);
					return;
				}
				int typeIndex;
				// If the prefix is not an integer or not a defined ADSTYPEENUM member, the whole
				// text becomes a case-ignore string, prefix and colon included: "abc:def" is kept
				// as "abc:def".
				if (!int.TryParse(value.Substring(0, separatorIndex), NumberStyles.Number, CultureInfo.InvariantCulture, out typeIndex) ||
						!Enum.IsDefined(typeof(ADSTYPEENUM), typeIndex))
				{
					this.val = new AdsPropertyValue(value, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING);
					return;
				}
				string serializedVal;
				try
				{
					serializedVal = value.Substring(separatorIndex + 1);
				}
				catch (ArgumentOutOfRangeException)
				{
					this.val = new AdsPropertyValue(value, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING);
					return;
				}
				ADSTYPEENUM adsTypeEnum = (ADSTYPEENUM)typeIndex;
				AdsType adsType = AdsType.GetAdsType(adsTypeEnum);
				// The type's Deserialize turns the text after the colon back into a raw value of
				// that ADSI type.
				this.val = new AdsPropertyValue(adsType.Deserialize(serializedVal), adsTypeEnum);
			}
		}

		/// <summary>
		/// Tests one attribute value, where null means no value, against the condition's value and
		/// operator.
		/// </summary>
		private bool TestImpl(object objVal)
		{
			IADsPropertyValue val = Value;
			ADM_COMPARISONOPERATOR_ENUM op = ComparisonOperator;
			// No attribute value: EMPTY and every negated operator pass. Any other operator passes
			// only when no condition value is set and the operator is not NOTEMPTY.
			if (objVal == null)
			{
				if (op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY)
				{
					return true;
				}
				if (op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL ||
						op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH ||
						op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH ||
						op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN ||
						op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTMATCHREGEXP)
				{
					return true;
				}
				return (val == null) && (op != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY);
			}
			// The attribute has a value but the condition has none, so only NOTEMPTY can pass.
			if (val == null)
			{
				if (op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY)
				{
					return objVal == null;
				}
				return (op == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY) && (objVal != null);
			}

			AdsType adsType = AdsType.GetAdsType(val.ADsType);
			// A value whose runtime type does not suit the condition's ADSI type fails for every
			// operator, negated ones included.
			if (!adsType.IsTypeSuitable(objVal))
			{
				return false;
			}
			object ownVal = AdsPropertyValue.ExtractValue(val, false);

			// String-typed condition values are compared as text. That path honours CaseSensitive
			// and supports the prefix, suffix, containment and regex operators that the typed
			// switch below lacks.
			if (val.ADsType == ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING ||
					val.ADsType == ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING ||
					val.ADsType == ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING ||
					val.ADsType == ADSTYPEENUM.ADSTYPE_NUMERIC_STRING)
			{
				return TestImpl(objVal.ToString(), ownVal.ToString());
			}

			ADM_COMPARISONOPERATOR_ENUM compOp = ComparisonOperator;
			// For non-string types only equality, emptiness and the two ordering operators apply;
			// any other operator ends in false.
			switch (compOp)
			{
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL:
					return adsType.EqualityComparer.Equals(objVal, ownVal);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL:
					return !adsType.EqualityComparer.Equals(objVal, ownVal);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY:
					return (objVal == null);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY:
					return (objVal != null);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_LESSOREQUAL:
					// Ordering goes through CompareValues. An ArgumentException from the comparer,
					// for example when values cannot be ordered, counts as not met.
					try
					{
						return CompareValues(objVal, ownVal, adsType) <= 0;
					}
					catch (ArgumentException)
					{
						return false;
					}
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_GREATEROREQUAL:
					try
					{
						return CompareValues(objVal, ownVal, adsType) >= 0;
					}
					catch (ArgumentException)
					{
						return false;
					}
			}
			return false;
		}

		/// <summary>
		/// Uses the type's equality comparer when it also implements IComparer, so ordering agrees
		/// with the type's notion of equality. Otherwise it falls back to the culture-invariant
		/// default comparer.
		/// </summary>
		private static int CompareValues(object objectValue, object conditionValue, AdsType adsType)
		{
			System.Collections.IComparer comparer = adsType.EqualityComparer as System.Collections.IComparer;
			if (comparer == null)
			{
				comparer = System.Collections.Comparer.DefaultInvariant;
			}
			return comparer.Compare(objectValue, conditionValue);
		}

		private bool TestImpl(string objVal, string conditionVal)
		{
			if (string.IsNullOrEmpty(objVal) && string.IsNullOrEmpty(conditionVal))
			{
				return false;
			}
			// Equality, prefix, suffix and containment use the current culture; the regex
			// operators below match culture-invariantly.
			StringComparison sc = CaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
			switch (ComparisonOperator)
			{
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL:
					return string.Compare(objVal, conditionVal, sc) == 0;
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL:
					return string.Compare(objVal, conditionVal, sc) != 0;
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_STARTWITH:
					return objVal.StartsWith(conditionVal, sc);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH:
					return !objVal.StartsWith(conditionVal, sc);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_ENDWITH:
					return objVal.EndsWith(conditionVal, sc);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH:
					return !objVal.EndsWith(conditionVal, sc);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY:
					return string.IsNullOrEmpty(objVal);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY:
					return !string.IsNullOrEmpty(objVal);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_CONTAIN:
					return objVal.IndexOf(conditionVal, sc) != -1;
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN:
					return objVal.IndexOf(conditionVal, sc) == -1;
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_MATCHREGEXP:
					{
						// The condition value is the pattern and may match anywhere in the
						// attribute value; case is ignored unless CaseSensitive is set.
						RegexOptions regOpts = RegexOptions.CultureInvariant;
						if (!CaseSensitive)
						{
							regOpts |= RegexOptions.IgnoreCase;
						}
						if (Regex.IsMatch(objVal, conditionVal, regOpts))
						{
							return true;
						}
						// A non-match breaks out of the switch to the final return false.
						break;
					}
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTMATCHREGEXP:
					{
						RegexOptions regOpts = RegexOptions.CultureInvariant;
						if (!CaseSensitive)
						{
							regOpts |= RegexOptions.IgnoreCase;
						}
						if (!Regex.IsMatch(objVal, conditionVal, regOpts))
						{
							return true;
						}
						break;
					}
			}
			return false;
		}
	}
}
