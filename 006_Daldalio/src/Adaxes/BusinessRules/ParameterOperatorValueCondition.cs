/*
 * Evaluates a business-rule condition by comparing the value a user supplied for one parameter of
 * a custom command or report against a stored value, using a comparison operator. Test looks up
 * the parameter definition by holder id and parameter id and caches it. It then reads the argument
 * from the command's action and dispatches on the parameter type to a type-specific comparison.
 * Description methods reuse the same cached lookup but tolerate a missing parameter. Value and
 * mask are persisted as binary-serialized byte arrays. The cached parameter is cleared whenever
 * the parameter id or holder id changes, so the next lookup reloads it.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Serialization;
using Daldalio.Serialization.Formatters.Binary;
using ResourceStrings = Daldalio.Adaxes.Resources.Strings;
using ResourceStrings2 = Daldalio.Adaxes.Adsi.Resources.ParameterStrings;

namespace Daldalio.Adaxes.BusinessRules
{
	/// <summary>
	/// Parameter operator value condition is a condition built from parameter (see <see cref="IAdmParameter"/>)
	/// and a value (that it compared to the value selected while executing the command that is checked with this condition).
	/// </summary>
	/// <seealso cref="BusinessRule"/>
	[ComVisible(true)]
	[Guid("E607C8A2-801D-4CC7-8B66-B872FBF24458")]
	[DirectorySerializable]
	public class ParameterOperatorValueCondition : ConditionBase,
		IAdmParameterOperatorValueCondition, IValueReferenceHolder
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterOperatorValueCondition"/> class.
		/// </summary>
		public ParameterOperatorValueCondition()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterOperatorValueCondition"/> class.
		/// </summary>
		/// <param name="clientContext">The context information about the client - use <see langword="null"/> to not include any context information.</param>
		/// <param name="pipelined">If <see langword="true"/> assume that the serialized data stream will be sent to the server for command execution.</param>
		public ParameterOperatorValueCondition(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterOperatorValueCondition"/> class.
		/// </summary>
		/// <param name="parameterId">Parameter id to base condition on.</param>
		/// <param name="comparisonOperator">Comparison operator.</param>
		/// <param name="val">Value that is compared to parameter value. For DirectoryObject parameter this should be an "adsPath" or DN of an object. For all other cases it is a string or a COM SafeArray.</param>
		/// <param name="caseSensitive"><see langword="true"/> to perform case-sensitive comparison.</param>
		/// <param name="mask">For Checkbox parameter it is id of parameter item that should be checked;
		/// for ChecklList parameter it is a bit where is set for all items that should be checked.</param>
		/// <param name="clientContext">The context information about the client - use <see langword="null"/> to not include any context information.</param>
		/// <param name="pipelined">If <see langword="true"/> assume that the serialized data stream will be sent to the server for command execution.</param>
		public ParameterOperatorValueCondition(
			string parameterId, ADM_COMPARISONOPERATOR_ENUM comparisonOperator, 
			object val, bool caseSensitive, object mask,
			ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
			// Fields are assigned directly rather than through ParameterId; the parameter cache
			// needs no reset because a new instance has none yet.
			this.parameterId = parameterId;
			this.comparisonOperator = comparisonOperator;
			Value = val;
			this.caseSensitive = caseSensitive;
			this.mask = mask;
		}

		/// <summary>
		/// Customized "what is checked" information about the condition. It does not contain
		/// condition details, that can be accessed via <see cref="GetDescription"/> or <see cref="GetDescriptionXml"/>
		/// methods.
		/// </summary>
		public override string WhatIsChecked
		{
			get
			{
				// The same fixed template is returned for every instance; the parameter, operator
				// and value appear only in GetDescription and GetDescriptionXml.
				return ConditionNameTemplates.ParameterOperatorValueConditionWhatIsChecked;
			}
		}

		/// <summary>
		/// Gets text description of what condition checks. The message is an English string derived from object properties
		/// and localized using .LNG files.
		/// </summary>
		/// <param name="objectName">Name of the object to test, usually obtained from the property of <see cref="IAdmExecuteCommandRequest"/>, or an empty string, if not available.</param>
		/// <returns>The description of the condition.</returns>
		public override string GetDescription(string objectName)
		{
			string message;
			// Passing false selects plain-text formatting; GetDescriptionXml passes true and wraps
			// the same text in an XML document. The formatter is disposed as soon as the message
			// has been built.
			using (OperationNameFormatter formatter = OperationNameFormatter.Create(false))
			{
				message = GetDescriptionImpl(formatter);
			}
			return message;
		}

		/// <summary>
		/// Gets enriched text description of what condition checks. The message is an XML-formatted English string derived from action properties
		/// which can be formatted using an XSLT document and localized using .LNG files.
		/// </summary>
		/// <param name="objectName">Name of the object to test, usually obtained from the property of <see cref="IAdmExecuteCommandRequest"/>, or an empty string, if not available.</param>
		/// <returns>The enriched description of the object.</returns>
		public override string GetDescriptionXml(string objectName)
		{
			string message;
			using (OperationNameFormatter formatter = OperationNameFormatter.Create(true))
			{
				message = GetDescriptionImpl(formatter);
			}
			// GetDescriptionImpl produces the inner formatted message, and BuildDocument wraps it
			// into a complete XML document.
			return FormattedMessageXml.BuildDocument(message);
		}

		/// <summary>
		/// Maintains a list of properties involved in the evaluation.
		/// </summary>
		/// <returns>List of properties name involved in the evaluation of this type of condition.</returns>
		protected override string[] GetInvolvedProperties()
		{
			// The condition reads command arguments rather than properties of the target object,
			// so no property names are reported.
			return null;
		}

		/// <summary>
		/// The cached parameter was found by holder id, so it is dropped when the id really
		/// changes. The comparison ignores case and treats null as empty, so changing "abc" to
		/// "ABC", or null to "", keeps the cache.
		/// </summary>
		protected override void SetHolderId(string id)
		{
			if (!StringComparer.OrdinalIgnoreCase.Equals(HolderId ?? string.Empty, id ?? string.Empty))
				parameter = null;

			base.SetHolderId(id);
		}

		/// <summary>
		/// Setting a new id clears the cached parameter so that the next GetParameter call searches
		/// again with the new id.
		/// </summary>
		[DirectorySerializableMember("adm-ParameterId")]
		public string ParameterId
		{
			get { return parameterId; }
			set
			{
				parameterId = value;
				this.parameter = null;
			}
		}

		[DirectorySerializableMember("adm-ComparisonOperator")]
		public ADM_COMPARISONOPERATOR_ENUM ComparisonOperator
		{
			get { return comparisonOperator; }
			set { comparisonOperator = value; }
		}

		/// <summary>
		/// Value is not persisted directly; ValueBytes serializes and restores the backing field.
		/// For a directory-object parameter Value holds an adsPath or DN, and for other parameters
		/// a string, an int or an array.
		/// </summary>
		public object Value
		{
			get { return val; }
			set { val = value; }
		}

		[DirectorySerializableMember("adm-ValueCaseSensitive")]
		public bool CaseSensitive
		{
			get { return caseSensitive; }
			set { caseSensitive = value; }
		}

		/// <summary>
		/// For a checklist parameter the comparisons expect Mask to be the string id of one
		/// checklist item. It is persisted through MaskBytes.
		/// </summary>
		public object Mask
		{
			get { return mask; }
			set { mask = value; }
		}

		/// <summary>
		/// GetParameter(true) throws when the definition cannot be found, so evaluation never
		/// proceeds without one. The argument is looked up by the parameter's Name, not its ID, and
		/// any parameter type not listed below throws InvalidOperationException.
		/// </summary>
		public override bool Test(ICommand command)
		{
			IAdmParameter param = GetParameter(true);
			object val = GetValueFromArguments(param.Name, command);

			switch (param.Type)
			{
			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_TEXT:
			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_ENCRYPTEDTEXT:
				// Text and encrypted text share string comparison; only plain text parameters can
				// switch to numeric comparison.
				return TestValueForTextParameter(param, val);

			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK:
				return TestValueForCheckParameter(val);

			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DATETIME:
				return TestValueForDateTimeParameter(val);

			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LIST:
				return TestValueForListParameter(val);

			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECKLIST:
				return TestValueForCheckListParameter(param, val);

			case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT:
				return TestValueForAdObjectParameter(val);

			default:
				throw new InvalidOperationException(ResourceStrings2.ErrorNotSupportedParameterType);
			}
		}

		#region IValueReferenceHolder members

		/// <summary>
		/// Clones and object and resolves references using specified target object.
		/// If one or more references cannot be resolved, the <see cref="DirectoryComException"/>
		/// exception is thrown. On success <paramref name="warnings"/> parameter contains
		/// list of warnings about references that contain incorrect syntax. Such references
		/// are treated as usual text and not as references.
		/// </summary>
		/// <param name="targetObject">Target object being created/modified.</param>
		/// <param name="customRetriever">The <see cref="IPropertyValueRetriever"/> that
		/// is used for value retrieval, or <see langword="null"/> if default retriever implementation
		/// should be used.</param>
		/// <param name="warnings">List of warnings about non-parsable references. The parameter
		/// is <see langword="null"/> if no waning where issued.</param>
		public void ResolveContainedValueReferences(IAdmTop targetObject, IPropertyValueRetriever customRetriever, out string[] warnings)
		{
			// Only a non-empty string Value can contain references. Any other value, such as an
			// int or an array, is left unchanged and no warnings are reported.
			if (targetObject == null)
				throw new ArgumentNullException("targetObject");

			string valString = Value as string;
			if (string.IsNullOrEmpty(valString))
			{
				warnings = null;
				return;
			}

			var resolver = new ValueReferencesHelper(
				ResourceStrings.ErrorInvalidValRefConditionTemplate,
				ResourceStrings.ErrorInvalidValRefsConditionTemplate,
				ResourceStrings.ErrorResolveValRefsEmptyStrTemplate);

			// The three templates are the helper's error messages. The resolved text replaces
			// Value on this instance, and the helper's warnings are passed out.
			Value = resolver.ResolveValueReference(valString, targetObject, customRetriever);
			warnings = resolver.Warnings;
		}

		#endregion

		#region Equality members

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="other">The object to compare with the current.</param>
		/// <returns><see langword="true"/> if the specified object is equal to the current object, <see langword="false"/> otherwise.</returns>
		public bool Equals(ParameterOperatorValueCondition other)
		{
			// The base comparison runs first. The parameter id is compared ignoring case with null
			// treated as empty, and val and mask are compared with object.Equals.
			if (base.Equals(other))
			{
				return StringComparer.OrdinalIgnoreCase.Equals(parameterId ?? string.Empty, other.parameterId ?? string.Empty)
					&& comparisonOperator == other.comparisonOperator
					&& object.Equals(val, other.val)
					&& caseSensitive == other.caseSensitive
					&& object.Equals(mask, other.mask);
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">The object to compare with the current.</param>
		/// <returns><see langword="true"/> if the specified object is equal to the current object, <see langword="false"/> otherwise.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Requiring the exact runtime type means an instance of a derived class never equals
			// an instance of this class.
			if (obj.GetType() != GetType()) return false;
			return Equals((ParameterOperatorValueCondition)obj);
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
		public override int GetHashCode()
		{
			// Each field is folded in by multiplying by 397 and XOR-ing; unchecked lets the
			// multiplication wrap on overflow instead of throwing.
			unchecked
			{
				int result = base.GetHashCode();
				result = (result * 397) ^ (parameterId != null ? parameterId.GetHashCode() : 0);
				result = (result * 397) ^ (int)comparisonOperator;
				result = (result * 397) ^ (val != null ? val.GetHashCode() : 0);
				result = (result * 397) ^ caseSensitive.GetHashCode();
				result = (result * 397) ^ (mask != null ? mask.GetHashCode() : 0);
				return result;
			}
		}

		#endregion

		/// <summary>
		/// The holder id is stored as the 16 bytes of a GUID; a null or empty HolderId yields the
		/// bytes of Guid.Empty. A HolderId that is not in GUID format makes the Guid constructor
		/// throw FormatException.
		/// </summary>
		[DirectorySerializableMember("adm-HolderId")]
		internal byte[] HolderIdBytes
		{
			get
			{
				Guid holderGuid = string.IsNullOrEmpty(HolderId) ? Guid.Empty : new Guid(HolderId);
				return holderGuid.ToByteArray();
			}
			set
			{ }
		}

		/// <summary>
		/// val round-trips through BinaryFormatter bytes, and a null value stays null in both
		/// directions.
		/// </summary>
		[DirectorySerializableMember("adm-ParameterValue")]
		internal byte[] ValueBytes
		{
			get { return SerializePropertyValue(val); }
			set { val = DeserializePropertyValue(value); }
		}

		[DirectorySerializableMember("adm-ParameterValueMask")]
		internal byte[] MaskBytes
		{
			get { return SerializePropertyValue(mask); }
			set { mask = DeserializePropertyValue(value); }
		}

		/// <summary>
		/// A null value yields null rather than an empty array. Any other value must be
		/// serializable, or BinaryFormatter throws.
		/// </summary>
		private static byte[] SerializePropertyValue(object v)
		{
			if (v == null)
				return null;

			IFormatter formatter = new BinaryFormatter();
			using (var stream = new MemoryStream())
			{
				formatter.Serialize(stream, v);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Reverses SerializePropertyValue: null bytes give a null value, and other bytes are
		/// deserialized into the original object graph.
		/// </summary>
		private static object DeserializePropertyValue(byte[] v)
		{
			if (v == null)
				return null;

			using (var stream = new MemoryStream(v))
			{
				IFormatter formatter = new BinaryFormatter();
				return formatter.Deserialize(stream);
			}
		}

		/// <summary>
		/// Lazily fills the parameter cache. All parameters of the holder are fetched, and the
		/// first one whose non-empty ID matches parameterId, ignoring case, is kept. When nothing
		/// matches, the cache stays null, so every later call searches again.
		/// </summary>
		private IAdmParameter GetParameter(bool throwExceptionOnError)
		{
			if (parameter == null)
			{
				// throwExceptionOnError is passed on, so a failing lookup either throws here or
				// simply yields no parameters, matching the caller's choice.
				IAdmParameter[] parameters = AdmParameterQueries.GetParametersByHolderId(HolderId, throwExceptionOnError);

				if (!parameters.IsNullOrEmpty())
				{
					foreach (IAdmParameter param in parameters)
					{
						if (param != null &&
							!string.IsNullOrEmpty(param.ID) &&
							StringComparer.OrdinalIgnoreCase.Equals(parameterId, param.ID))
						{
							parameter = param;
							break;
						}
					}
				}
			}

			// This check runs after the cache lookup, so a parameter cached earlier never triggers
			// the exception. The exception carries the parameter id in its message and an HRESULT
			// built from a Win32 code.
			if (parameter == null && throwExceptionOnError)
			{
				var ex = new DirectoryComException(string.Format(CultureInfo.CurrentCulture,
					ResourceStrings2.ErrorParamWithIdNotFoundTemplate, parameterId), ComHresult.FromWin32(1168));
				throw ex;
			}

			return parameter;
		}

		private string GetDescriptionImpl(OperationNameFormatter formatter)
		{
			// Descriptions must not fail, so the lookup does not throw. A missing parameter is
			// shown as the NotAvailable text and treated as a text parameter, so the generic
			// template is used.
			IAdmParameter param = GetParameter(false);

			string paramDisplayName = param == null ? Resources.Strings.NotAvailable : param.DisplayName;
			ADM_PARAMETERTYPE_ENUM type = param == null ? ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_TEXT : param.Type;

			// The checklist-specific wording is tried first. Any exception is swallowed, whether
			// from a non-EQUAL operator, a null mask or a failed cast, and the generic template
			// below is used instead.
			if (type == ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECKLIST)
			{
				try
				{
					return GetCheckListParamDescription(param, formatter);
				}
				catch (Exception) { }
			}

			// EMPTY and NOTEMPTY have no operand, so they use the no-value template with only the
			// parameter name and the operator. isDate is passed to ComparisonOperatorToString in
			// both branches.
			bool showValue = ComparisonOperator != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY
				&& ComparisonOperator != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY;

			bool isDate = type == ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DATETIME;

			if (showValue)
			{
				// The stored value is turned into display text using the parameter definition when
				// one is available.
				string paramValTxt = GetParameterValueText(param, this.val);

				return string.Format(System.Globalization.CultureInfo.CurrentCulture,
					ConditionNameTemplates.ParameterOperatorValueConditionDescriptionTemplate,
					formatter.EncloseParameterName(paramDisplayName),
					formatter.EscapeString(ComparisonOperatorToString(ComparisonOperator, isDate)),
					formatter.EnclosePropertyValue(paramValTxt));
			}
			
			return string.Format(System.Globalization.CultureInfo.CurrentCulture,
				ConditionNameTemplates.ParameterOperatorValueConditionDescriptionNoValueTemplate,
				formatter.EncloseParameterName(paramDisplayName),
				formatter.EscapeString(ComparisonOperatorToString(ComparisonOperator, isDate)));
		}

		/// <summary>
		/// Throws unless the operator is EQUAL and a mask is set; GetDescriptionImpl catches this
		/// and falls back. A non-int val leaves wantedValue at -1. For example, val = 1 is shown as
		/// the Checked text, 0 as the Unchecked text, and 5 as "5".
		/// </summary>
		private string GetCheckListParamDescription(IAdmParameter param, OperationNameFormatter formatter)
		{
			if (param == null)
				throw new ArgumentNullException("param");
			if (ComparisonOperator != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL)
				throw new InvalidOperationException();

			if (Mask == null)
				throw new InvalidOperationException();


			int wantedValue = -1;
			if (val is int)
			{
				wantedValue = (int)val;
			}
			
			// The cast throws InvalidCastException if the parameter is not a checklist, and
			// GetDescriptionImpl catches it. When no item matches the mask, the raw mask text is
			// shown instead of an item name.
			IAdmParameterCheck curItem = GetCheckListItemByMask((IAdmParameterCheckList)param, Mask);

			string curItemTxt = curItem == null
				? Mask.ToString()
				: curItem.DisplayName;

			string valueText;
			if (wantedValue == 0 || wantedValue == 1)
			{
				valueText = wantedValue == 1
					? ResourceStrings2.ParamValueCheckChecked
					: ResourceStrings2.ParamValueCheckUnchecked;
			}
			else
			{
				valueText = val == null
					? ResourceStrings2.EmptyParamValue
					: val.ToString();
			}

			return string.Format(CultureInfo.CurrentCulture,
				ConditionNameTemplates.ParameterOperatorValueConditionDescriptionCheckListTemplate,
				formatter.EncloseParameterName(curItemTxt),
				formatter.EncloseParameterName(param.DisplayName),
				formatter.EnclosePropertyValue(valueText));
		}

		/// <summary>
		/// For a date parameter, a DateTime of Unspecified kind is treated as UTC and converted to
		/// local time before formatting. The parameter then formats the value, and the first
		/// display text is returned. Any failure, or an empty result, falls back to the value's
		/// ToString, or to the empty-value text for null.
		/// </summary>
		private static string GetParameterValueText(IAdmParameter param, object value)
		{
			if (param != null)
			{
				try
				{
					if (value != null && param.Type == ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DATETIME && value is DateTime)
					{
						DateTime date = (DateTime)value;
						if (date.Kind == DateTimeKind.Unspecified)
							date = DateTime.SpecifyKind(date, DateTimeKind.Utc);
						value = date.ToLocalTime();
					}
					string valueString = param.ValueToString(value, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
					string[] displayText = AdmParameterDisplayUtils.GetValuesDisplayText(param, valueString, value);
					if (!displayText.IsNullOrEmpty())
						return displayText[0];
				}
				catch (Exception) { }
			}
			return value == null ? ResourceStrings2.EmptyParamValue : value.ToString();
		}

		/// <summary>
		/// The mask must be a non-empty string item id; anything else yields null. The match uses
		/// ==, which is ordinal and case-sensitive.
		/// </summary>
		private static IAdmParameterCheck GetCheckListItemByMask(IAdmParameterCheckList paramCheckList, object mask)
		{
			if (paramCheckList == null)
				throw new ArgumentNullException("paramCheckList");

			string id = mask as string;
			if (string.IsNullOrEmpty(id))
				return null;

			IAdmParameterCheck[] items = paramCheckList.Items;
			if (items == null)
				return null;

			foreach (IAdmParameterCheck curItem in items)
			{
				if (curItem.ID == id)
					return curItem;
			}
			return null;
		}

		/// <summary>
		/// Only custom command actions and report actions carry parameter arguments, and custom
		/// command actions are checked first. Any other action type throws ArgumentException naming
		/// this class.
		/// </summary>
		private object GetValueFromArguments(string parameterName, ICommand parentCommand)
		{
			if (parentCommand == null)
				throw new ArgumentNullException("parentCommand");

			var customCommandAction = parentCommand.Action as IAdmCustomCommandAction;
			if (customCommandAction != null)
				return GetValueFromArguments(parameterName, customCommandAction);

			var reportCommandAction = parentCommand.Action as IAdmGenerateReportAction;
			if (reportCommandAction != null)
				return GetValueFromArguments(parameterName, reportCommandAction);

			throw new ArgumentException(string.Format(
				CultureInfo.CurrentCulture,
				ResourceStrings.ErrorParameterConditionNotSupportedTitleTemplate,
				GetType().FullName));
		}

		/// <summary>
		/// A custom command with no arguments yields null, which each comparison treats as an empty
		/// or missing value.
		/// </summary>
		private static object GetValueFromArguments(string parameterName,
			IAdmCustomCommandAction customCommandAction)
		{
			IAdmCustomCommandArguments args = customCommandAction.Arguments;
			if (args == null)
				return null;

			return args.GetParameterValueAsIs(parameterName);
		}

		/// <summary>
		/// A report with no arguments yields null, the same as for custom commands.
		/// </summary>
		private static object GetValueFromArguments(string parameterName,
			IAdmGenerateReportAction reportAction)
		{
			IAdmReportArguments args = reportAction.Arguments;
			if (args == null)
				return null;

			return args.GetParameterValueAsIs(parameterName);
		}

		/// <summary>
		/// Both values are converted to strings. Numeric comparison is used only for a plain text
		/// parameter flagged Numeric, with both strings non-empty and both parsing as long. For
		/// example, "10" with LESSOREQUAL against "9" is false numerically, though ordinal string
		/// order would put "10" first.
		/// </summary>
		private bool TestValueForTextParameter(IAdmParameter param, object userValue)
		{
			string userValString = AdmParameterBase.ConvertValueToString(userValue);
			string condValString = AdmParameterBase.ConvertValueToString(Value);

			// in case of numeric parameter the comparison is done as numbers
			if (!string.IsNullOrEmpty(userValString) && !string.IsNullOrEmpty(condValString)
				&& param.Type == ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_TEXT
				&& ((IAdmParameterText)param).Numeric)
			{
				long userValInt, condValInt;
				if (long.TryParse(userValString, out userValInt) && long.TryParse(condValString, out condValInt))
				{
					// Operators not listed here, such as STARTWITH or CONTAIN, fall out of the
					// switch to string comparison. Values that do not parse as long also fall
					// through.
					switch (ComparisonOperator)
					{
					case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL:
						return userValInt == condValInt;

					case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL:
						return userValInt != condValInt;

					case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_LESSOREQUAL:
						return userValInt <= condValInt;

					case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_GREATEROREQUAL:
						return userValInt >= condValInt;
					}
				}
			}

			// This is reached for all non-numeric cases and for numeric operators the switch does
			// not cover.
			return CompareValues(userValString, condValString);
		}

		/// <summary>
		/// Tests only whether the two converted integers are equal; ComparisonOperator is not
		/// consulted. If either value cannot be converted, the result is false.
		/// </summary>
		private bool TestValueForCheckParameter(object userValue)
		{
			int userValInt, condValInt;
			try
			{
				userValInt = AdmParameterCheck.ConvertToInt32(userValue);
				condValInt = AdmParameterCheck.ConvertToInt32(Value);
			}
			catch (Exception)
			{
				return false;
			}

			return userValInt == condValInt;
		}

		private bool TestValueForDateTimeParameter(object userValue)
		{
			// A value that is missing or not convertible on either side makes the result true only
			// for NOTEQUAL.
			DateTime? condDate = AdmParameterDateTime.ConvertToDateTime(Value);
			DateTime? userDate = AdmParameterDateTime.ConvertToDateTime(userValue);

			if (condDate == null || userDate == null)
				return ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL;

			// Both dates are normalized to UTC first, so values stored with different kinds
			// compare as the same instant.
			condDate = ConvertDateToUtc(condDate.Value);
			userDate = ConvertDateToUtc(userDate.Value);

			switch (ComparisonOperator)
			{
			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL:
			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL:
				// EQUAL and NOTEQUAL compare only the UTC calendar day, with the time dropped. For
				// example, 09:00 and 17:30 UTC on the same day are equal. Two times on one local
				// day can still fall on different UTC days.
				var abstractDate1 = new DateTime(condDate.Value.Year, condDate.Value.Month, condDate.Value.Day, 0, 0, 0);
				var abstractDate2 = new DateTime(userDate.Value.Year, userDate.Value.Month, userDate.Value.Day, 0, 0, 0);
				if (DateTime.Compare(abstractDate1, abstractDate2) != 0)
					return ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL;

				return ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_LESSOREQUAL:
				// LESSOREQUAL and GREATEROREQUAL compare the full UTC instant, including the time
				// of day. Any other operator throws.
				return DateTime.Compare(userDate.Value, condDate.Value) <= 0;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_GREATEROREQUAL:
				return DateTime.Compare(userDate.Value, condDate.Value) >= 0;

			default:
				throw new ArgumentException(ResourceStrings.ErrorUnexpextedConditionComparisonOperator); 
			}
		}

		// normalizes date to UTC kind
		private static DateTime ConvertDateToUtc(DateTime date)
		{
			// An Unspecified kind is relabelled as UTC without shifting the clock value, a Local
			// value is converted, and a Utc value is returned unchanged.
			if (date.Kind == DateTimeKind.Unspecified)
				return DateTime.SpecifyKind(date, DateTimeKind.Utc);
			if (date.Kind == DateTimeKind.Local)
				return date.ToUniversalTime();
			return date;
		}

		/// <summary>
		/// Only EQUAL and NOTEQUAL are accepted; other operators throw.
		/// </summary>
		private bool TestValueForListParameter(object userValue)
		{
			if (ComparisonOperator != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL
				&& ComparisonOperator != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL)
			{
				throw new ArgumentException(ResourceStrings.ErrorUnexpextedConditionComparisonOperator);
			}

			bool isEqual = ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL;

			string condVal = AdmParameterBase.ConvertValueToString(Value);
			string userVal = AdmParameterBase.ConvertValueToString(userValue);

			// Comparison always ignores case, regardless of CaseSensitive, and null equals empty.
			// For example, "A" against "a" satisfies EQUAL.
			return StringComparer.OrdinalIgnoreCase.Equals(condVal ?? string.Empty, userVal ?? string.Empty) == isEqual;
		}

		/// <summary>
		/// Tests one checklist item: Mask names the item and Value holds its expected state as an
		/// integer. ComparisonOperator is not consulted. A stored value that cannot be converted
		/// gives false; a missing or invalid item id throws.
		/// </summary>
		private bool TestValueForCheckListParameter(IAdmParameter param, object userValue)
		{
			if (this.Mask == null)
				throw new ArgumentException(ResourceStrings2.ErrorCheckboxItemNotSpecified);

			string checkboxId = this.Mask as string;
			if (string.IsNullOrEmpty(checkboxId) || !AdmParameterBase.IsParameterId(checkboxId))
				throw new ArgumentException(ResourceStrings2.ErrorCheckboxItemIdInvalid);

			int condValArray;
			try
			{
				condValArray = AdmParameterCheck.ConvertToInt32(this.Value);
			}
			catch (Exception)
			{
				return false;
			}

			IAdmParameterCheckList paramChkList = (IAdmParameterCheckList)param;

			// vals is indexed by item position below, so it is taken to follow the order of
			// paramChkList.Items.
			object[] vals = AdmParameterCheckList.ConvertToValueArray(paramChkList, userValue, false);

			// find position for checkbox parameter
			int curItemPos = -1;
			IAdmParameterCheck[] items = paramChkList.Items;
			// Items are matched by ID ignoring case, and the first match gives the index into
			// vals.
			for (int i = 0; i < items.Length; i++)
			{
				IAdmParameterCheck paramInItem = items[i];
				if (paramInItem != null && StringComparer.OrdinalIgnoreCase.Equals(
					checkboxId, paramInItem.ID))
				{
					curItemPos = i;
					break;
				}
			}

			int checkBoxVal;
			if (curItemPos < 0)
			{
				// item is not in list, it means no value is specified and default value should be used, which is 0
				checkBoxVal = 0;
			}
			else
				checkBoxVal = AdmParameterCheck.ConvertToInt32(vals == null ? 0 : vals[curItemPos]);

			// An unknown item, or no values at all, counts as 0. So with Value 0, a missing item
			// matches, while with Value 1 it does not.
			return checkBoxVal == condValArray;
		}

		/// <summary>
		/// Directory-object parameters support EMPTY and NOTEMPTY, EQUAL and NOTEQUAL; any other
		/// operator throws.
		/// </summary>
		private bool TestValueForAdObjectParameter(object userValue)
		{
			if (ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY
				|| ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY)
			{
				bool isEmpty;
				// A string user value is empty only when it is empty text; any other value counts
				// as empty when it converts to no objects.
				string userValString = userValue as string;
				if (userValString != null)
				{
					isEmpty = userValString.IsNullOrEmpty();
				}
				else
				{
					object[] items = AdmParameterDirectoryObject.GetADObjectArray(userValue);
					isEmpty = items == null || items.Length == 0;
				}

				return (isEmpty && ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY)
					|| (!isEmpty && ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY);
			}
			else if (ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL
				|| ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL)
			{
				// An unreadable or empty condition DN counts as comparing with an empty value. The
				// result is then true for NOTEQUAL whatever the user selected.
				string condValDN = GetObjectDN(this.Value);
				if (string.IsNullOrEmpty(condValDN))
				{
					// compare with empty value
					return ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL;
				}

				// A multi-valued selection matches when any selected object has the condition's
				// DN. For example, with A and B selected and condition B, EQUAL is true and
				// NOTEQUAL false.
				object[] items = AdmParameterDirectoryObject.GetADObjectArray(userValue);
				bool equalObjFound = false;
				if (items != null)
				{
					foreach (object obj in items)
					{
						if (obj != null)
						{
							string objDN = GetObjectDN(obj);
							if (!string.IsNullOrEmpty(objDN))
							{
								// comparison should be done with ignore case, because there are DN parameters like For Group
								if (StringComparer.OrdinalIgnoreCase.Equals(objDN, condValDN))
								{
									equalObjFound = true;
									break;
								}
							}
						}
					}
				}
				return (equalObjFound && ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL)
					|| (!equalObjFound && ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL);
			}
			else
				throw new ArgumentException(ResourceStrings.ErrorUnexpextedConditionComparisonOperator);
		}

		/// <summary>
		/// An InvalidDNException becomes an empty string, which callers treat as no object; other
		/// exceptions propagate.
		/// </summary>
		private static string GetObjectDN(object val)
		{
			try
			{
				return AdmParameterDirectoryObject.GetObjectDN(val);
			}
			catch (InvalidDNException)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Null inputs become empty strings, and comparison is ordinal, ignoring case unless
		/// CaseSensitive is set. Each case returns true on success or breaks out to return false.
		/// </summary>
		private bool CompareValues(string objVal, string conditionVal)
		{
			objVal = objVal ?? string.Empty;
			conditionVal = conditionVal ?? string.Empty;

			StringComparison sc = CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			RegexOptions opt;
			switch (ComparisonOperator)
			{
			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL:
				if (string.Compare(objVal, conditionVal, sc) == 0)
					return true;
				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL:
				if (string.Compare(objVal, conditionVal, sc) != 0)
					return true;
				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_STARTWITH:
				// An empty condition value always satisfies STARTWITH, ENDWITH and CONTAIN, and
				// always fails their negations.
				if (objVal.StartsWith(conditionVal, sc))
					return true;
				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH:
				if (!objVal.StartsWith(conditionVal, sc))
					return true;
				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_ENDWITH:
				if (objVal.EndsWith(conditionVal, sc))
					return true;
				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH:
				if (!objVal.EndsWith(conditionVal, sc))
					return true;
				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY:
				if (!string.IsNullOrEmpty(objVal))
					return true;
				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY:
				if (string.IsNullOrEmpty(objVal))
					return true;
				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_CONTAIN:
				if (objVal.IndexOf(conditionVal, sc) != -1)
					return true;
				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN:
				if (objVal.IndexOf(conditionVal, sc) == -1)
					return true;
				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_MATCHREGEXP:
				// The condition value is the pattern and is matched anywhere in the value unless
				// anchored; an invalid pattern makes Regex throw ArgumentException.
				opt = RegexOptions.CultureInvariant;
				if (!CaseSensitive)
					opt |= RegexOptions.IgnoreCase;
				if (Regex.IsMatch(objVal, conditionVal, opt))
					return true;
				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTMATCHREGEXP:
				opt = RegexOptions.CultureInvariant;
				if (!CaseSensitive)
					opt |= RegexOptions.IgnoreCase;
				if (!Regex.IsMatch(objVal, conditionVal, opt))
					return true;
				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_LESSOREQUAL:
				// Ordering is ordinal, character by character, so "abc" is less than or equal to
				// "abd" and "10" sorts before "9".
				if (string.Compare(objVal, conditionVal, sc) <= 0)
					return true;
				break;

			case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_GREATEROREQUAL:
				if (string.Compare(objVal, conditionVal, sc) >= 0)
					return true;
				break;

			default: 
				throw new ArgumentException(ResourceStrings.ErrorUnexpextedConditionComparisonOperator); 
			}

			return false;
		}

		/// <summary>
		/// val and mask are typed as object because they may hold strings, ints or arrays; they are
		/// persisted through ValueBytes and MaskBytes.
		/// </summary>
		private string parameterId;
		private ADM_COMPARISONOPERATOR_ENUM comparisonOperator;
		private object val;
		private bool caseSensitive;
		private object mask;

		// cache members
		private IAdmParameter parameter;
	}
}
