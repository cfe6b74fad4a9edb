/*
 * ParameterConvert turns raw administrative parameter objects into ParameterInfo descriptions, and
 * converts parameter values in both directions between their raw stored form and the form the web
 * layer uses. Each public method checks its arguments. CreateConverter then picks a private nested
 * converter by the parameter's Type and passes it the parameter, the valueRefsAllowed flag and
 * this instance as owner. A converter is built for each call and then discarded. Converters call
 * back into the owner's adsiConvert, schemaUtils and GetAdaxesService. The valueRefsAllowed flag
 * decides whether strings pass through as typed or are escaped before they are stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Resources;
using Newtonsoft.Json;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Directory.ObjectServices;
using Daldalio.Adaxes.Adsi.ValueReferences;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
	/// <summary>
	/// Provides conversion between the raw <see cref="IAdmParameter"/> and <see cref="ParameterInfo"/>.
	/// </summary>
	/// <remarks>This class is thread safe.</remarks>
	public class ParameterConvert : IParameterConvert
	{
		/// <summary>
		/// Used only by the AD object converter, to convert select-object parameters and predefined
		/// objects and to turn a parsed AdsPath into a DirectoryObjectKey.
		/// </summary>
		private IAdsiConvert adsiConvert;
		
		/// <summary>
		/// Resolved on demand through GetAdaxesService; only the property-name converter needs it,
		/// for the service schema.
		/// </summary>
		private IAdaxesServiceProvider adaxesServiceProvider;
		
		/// <summary>
		/// Converts object class GUIDs to class names when a property-name parameter limits
		/// properties to certain classes.
		/// </summary>
		private IDirectorySchemaUtils schemaUtils;

		/// <summary>
		/// Creates a new instance of the <see cref="ParameterConvert"/> class.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">One of the arguments is <see langword="null"/>.</exception>
		public ParameterConvert(
			IAdsiConvert adsiConvert,
			IAdaxesServiceProvider adaxesServiceProvider,
			IDirectorySchemaUtils schemaUtils
			)
		{
			// All three dependencies are required, and the fields are set only here, so converters
			// can use them without null checks.
			if (adsiConvert == null)
			{
				throw new ArgumentNullException("adsiConvert");
			}
			if (adaxesServiceProvider == null)
			{
				throw new ArgumentNullException("adaxesServiceProvider");
			}
			if (schemaUtils == null)
			{
				throw new ArgumentNullException("schemaUtils");
			}
			this.adsiConvert = adsiConvert;
			this.adaxesServiceProvider = adaxesServiceProvider;
			this.schemaUtils = schemaUtils;
		}

		/// <inheritdoc/>
		public ParameterInfo FromRawParameter(IAdmParameter rawParameter, bool valueRefsAllowed)
		{
			if (rawParameter == null)
			{
				throw new ArgumentNullException("rawParameter");
			}

			// GetParameterInfo reads the raw parameter's properties at call time, so the result
			// reflects the parameter's current state.
			return CreateConverter(rawParameter, valueRefsAllowed).GetParameterInfo();
		}

		/// <inheritdoc/>
		public object FromRawParameterValue(object rawValue, IAdmParameter admParameter, bool valueRefsAllowed)
		{
			// A null rawValue is rejected here, so the null branches in converter FromRawValue
			// methods are reached only through internal calls such as GetParameterInfo converting
			// a default value.
			if (rawValue == null)
			{
				throw new ArgumentNullException("rawValue");
			}
			if (admParameter == null)
			{
				throw new ArgumentNullException("admParameter");
			}

			return CreateConverter(admParameter, valueRefsAllowed).FromRawValue(rawValue);
		}

		/// <inheritdoc/>
		public object ToRawParameterValue(object value, IAdmParameter admParameter, bool valueRefsAllowed)
		{
			// A null value is allowed. Each converter maps it to its own empty raw form: the
			// undetermined state for a checkbox, an empty array for check lists and AD objects,
			// and an empty string otherwise.
			if (admParameter == null)
			{
				throw new ArgumentNullException("admParameter");
			}

			return CreateConverter(admParameter, valueRefsAllowed).ToRawValue(value);
		}

		/// <summary>
		/// The parameter must implement the interface that matches its Type, because the as cast
		/// otherwise hands the converter null.
		/// </summary>
		ParameterConverter CreateConverter(IAdmParameter admParameter, bool valueRefsAllowed)
		{
			switch (admParameter.Type)
			{
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAM_CHECK:
					return new CheckParameterConverter(admParameter as IAdmParameterCheck, valueRefsAllowed, this);
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAM_TEXT:
					return new TextParameterConverter(admParameter as IAdmParameterText, valueRefsAllowed, this);
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAM_DATE_TIME:
					return new DateTimeParameterConverter(admParameter as IAdmParameterDateTime, valueRefsAllowed, this);
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAM_LIST:
					return new ListOfValuesParameterConverter(admParameter as IAdmParameterListOfValues, valueRefsAllowed, this);
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAM_CHECKLIST:
					return new CheckListParameterConverter(admParameter as IAdmParameterCheckList, valueRefsAllowed, this);
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAM_ADOBJECT:
					return new ADObjectParameterConverter(admParameter as IAdmParameterADObject, valueRefsAllowed, this);
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAM_PROPERTYNAME:
					return new PropertyNameParameterConverter(admParameter as IAdmParameterPropertyName, valueRefsAllowed, this);
				case ADM_PARAMETERTYPE_ENUM.ADM_PARAM_LDAPFILTER:
					return new LdapFilterParameterConverter(admParameter as IAdmParameterLdapFilter, valueRefsAllowed, this);
				default:
					// Any type not listed above, for example a new enum member, ends here, and the
					// message names the parameter by its DisplayName.
					throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorParameterTypeNotSupported, admParameter.DisplayName));
			}
		}

		/// <summary>
		/// The nearest service is looked up on each call rather than kept, so each schema lookup
		/// uses whichever service the provider returns at that moment.
		/// </summary>
		IAdaxesService GetAdaxesService()
		{
			return adaxesServiceProvider.GetNearestService();
		}

		/// <summary>
		/// The base class holds the parameter, the flag and the owner, all set once in the
		/// constructor and only read afterwards.
		/// </summary>
		abstract class ParameterConverter
		{
			IAdmParameter admParameter;
			bool valueRefsAllowed;
			ParameterConvert owner;

			public abstract ParameterInfo GetParameterInfo();

			public abstract object FromRawValue(object rawValue);

			public abstract object ToRawValue(object value);

			protected ParameterConverter(IAdmParameter admParameter, bool valueRefsAllowed, ParameterConvert owner)
			{
				this.admParameter = admParameter;
				this.valueRefsAllowed = valueRefsAllowed;
				this.owner = owner;
			}

			protected IAdmParameter AdmParameter
			{
				get
				{
					return admParameter;
				}
			}

			protected bool ValueRefsAllowed
			{
				get
				{
					return valueRefsAllowed;
				}
			}

			protected ParameterConvert Owner
			{
				get
				{
					return owner;
				}
			}
		}

		class CheckParameterConverter : ParameterConverter
		{
			public CheckParameterConverter(IAdmParameterCheck admParameter, bool valueRefsAllowed, ParameterConvert owner)
				: base(admParameter, valueRefsAllowed, owner)
			{
			}

			public override ParameterInfo GetParameterInfo()
			{
				var adaxesAdmParameter = (IAdmParameterCheck)AdmParameter;
				object defaultValue;
				// When value references are allowed, a string DefaultValue is kept as the default
				// unchanged and DefaultState is not consulted.
				var defaultRefValue = adaxesAdmParameter.DefaultValue as string;
				if (ValueRefsAllowed && defaultRefValue != null)
				{
					defaultValue = defaultRefValue;
				}
				else
				{
					var defaultState = adaxesAdmParameter.DefaultState;
					// If references are not allowed, an undetermined default on a two-state
					// checkbox becomes false, so such a box never gets a null default. For
					// example, DefaultState 2 with ThreeStateCheck false gives false, and with
					// ThreeStateCheck true it gives null.
					if (!ValueRefsAllowed && defaultState == CheckParamUndeterminedValue && !adaxesAdmParameter.ThreeStateCheck)
					{
						defaultValue = false;
					}
					else
					{
						defaultValue = FromStateValue(defaultState);
					}
				}
				return new ParameterCheckBoxInfo(
					adaxesAdmParameter.ID,
					adaxesAdmParameter.Name,
					adaxesAdmParameter.DisplayName,
					defaultValue,
					adaxesAdmParameter.Hint,
					adaxesAdmParameter.HelpText,
					adaxesAdmParameter.ThreeStateCheck
				);
			}

			/// <summary>
			/// Checks are made in order: null gives null, a string passes through only when
			/// references are allowed, a boxed int is mapped directly, and anything else is
			/// resolved by the parameter's GetStateByValue. For example, 1 gives true, 0 gives
			/// false and 2 gives null.
			/// </summary>
			public override object FromRawValue(object rawValue)
			{
				if (rawValue == null)
				{
					return null;
				}
				if (ValueRefsAllowed)
				{
					var stringRawValue = rawValue as string;
					if (stringRawValue != null)
					{
						return stringRawValue;
					}
				}
				// The as int? test succeeds for a boxed int, so integer state codes skip
				// GetStateByValue.
				var stateValueRefValue = rawValue as int?;
				if (stateValueRefValue != null)
				{
					return FromStateValue(stateValueRefValue.Value);
				}
				// This branch handles non-int values, including strings when references are not
				// allowed.
				return FromStateValue(((IAdmParameterCheck)AdmParameter).GetStateByValue(rawValue));
			}

			/// <summary>
			/// Inverse mapping: null gives 2, true gives 1, false gives 0, a string is returned
			/// unescaped, and any other type gives 0.
			/// </summary>
			public override object ToRawValue(object value)
			{
				if (value == null)
				{
					return CheckParamUndeterminedValue;
				}
				bool? boolValue = value as bool?;
				if (boolValue != null)
				{
					return boolValue.Value ?
						CheckParamCheckedValue :
						CheckParamUncheckedValue;
				}
				var stringValue = value as string;
				if (stringValue != null)
				{
					return stringValue;
				}
				return CheckParamUncheckedValue;
			}

			/// <summary>
			/// These three state codes are shared by the reading and writing directions, so both
			/// must stay in step with the raw parameter's state values.
			/// </summary>
			private const int CheckParamUncheckedValue = 0;
			private const int CheckParamCheckedValue = 1;
			private const int CheckParamUndeterminedValue = 2;

			/// <summary>
			/// Any code outside 0 to 2 is treated as unchecked, so 5 gives false rather than an
			/// error.
			/// </summary>
			static bool? FromStateValue(int rawValue)
			{
				switch (rawValue)
				{
					case CheckParamUndeterminedValue:
						return null;
					case CheckParamCheckedValue:
						return true;
					case CheckParamUncheckedValue:
						return false;
					default:
						return false;
				}
			}
		}

		class TextParameterConverter : ParameterConverter
		{
			public TextParameterConverter(IAdmParameterText admParameter, bool valueRefsAllowed, ParameterConvert owner)
				: base(admParameter, valueRefsAllowed, owner)
			{
			}

			public override ParameterInfo GetParameterInfo()
			{
				var adaxesAdmParameter = (IAdmParameterText)AdmParameter;
				return new ParameterTextInfo(
					adaxesAdmParameter.ID,
					adaxesAdmParameter.Name,
					adaxesAdmParameter.DisplayName,
					adaxesAdmParameter.DefaultValue,
					adaxesAdmParameter.Hint,
					adaxesAdmParameter.HelpText,
					adaxesAdmParameter.Numeric,
					adaxesAdmParameter.MinNumericValue,
					adaxesAdmParameter.MaxNumericValue,
					adaxesAdmParameter.AllowEmptyValue,
					adaxesAdmParameter.LimitText
				);
			}

			/// <summary>
			/// Text values are returned exactly as stored; escaping is applied only when writing.
			/// </summary>
			public override object FromRawValue(object rawValue)
			{
				return rawValue;
			}

			/// <summary>
			/// Without value references, a non-empty string is escaped before storage. With
			/// references allowed it is stored as typed. Null becomes an empty string, and
			/// non-string values pass unchanged.
			/// </summary>
			public override object ToRawValue(object value)
			{
				if (!ValueRefsAllowed)
				{
					string stringValue = value as string;
					if (!string.IsNullOrEmpty(stringValue))
					{
						return AdmValueReferenceUtils.Instance.Escape(stringValue);
					}
				}
				return value ?? string.Empty;
			}
		}

		class CheckListParameterConverter : ParameterConverter
		{
			public CheckListParameterConverter(IAdmParameterCheckList admParameter, bool valueRefsAllowed, ParameterConvert owner)
				: base(admParameter, valueRefsAllowed, owner)
			{
			}

			public override ParameterInfo GetParameterInfo()
			{
				var adaxesAdmParameter = (IAdmParameterCheckList)AdmParameter;

				IAdmParameterCheck[] adaxesAdmParameterItems = adaxesAdmParameter.Items;
				var items = new ParameterCheckBoxInfo[adaxesAdmParameterItems.Length];
				for (int i = 0; i < adaxesAdmParameterItems.Length; i++)
				{
					// Each item is described by its own CheckParameterConverter with the same flag
					// and owner, so item defaults follow the same rules as a standalone checkbox.
					var itemConverter = new CheckParameterConverter(adaxesAdmParameterItems[i], ValueRefsAllowed, Owner);
					// The cast goes through object because GetParameterInfo returns the base
					// ParameterInfo type.
					items[i] = (ParameterCheckBoxInfo)(object)itemConverter.GetParameterInfo();
				}

				return new ParameterCheckListInfo(
					adaxesAdmParameter.ID,
					adaxesAdmParameter.Name,
					adaxesAdmParameter.DisplayName,
					adaxesAdmParameter.DefaultValue,
					adaxesAdmParameter.Hint,
					adaxesAdmParameter.HelpText,
					items,
					adaxesAdmParameter.MinimumSelectedItems
				);
			}

			/// <summary>
			/// Keeps only the selected IDs that belong to the parameter's current items. With items
			/// {a, b}, raw ["a", "x", "b"] gives ["a", "b"]. Null items, or a raw value that is not
			/// a string array, give null.
			/// </summary>
			public override object FromRawValue(object rawValue)
			{
				var admParameterItems = ((IAdmParameterCheckList)AdmParameter).Items;
				if (admParameterItems == null)
				{
					return null;
				}
				// A set is used so that each membership test takes constant time, whatever the
				// number of items.
				var validIds = new HashSet<string>();
				foreach (var admParameterItem in admParameterItems)
				{
					validIds.Add(admParameterItem.ID);
				}
				var stringArrayValue = rawValue as string[];

				if (stringArrayValue == null)
				{
					return null;
				}

				// The first pass only detects an unknown ID. If every ID is valid, the original
				// array is returned without copying.
				var containsNotValidIds = false;
				for (int i = 0; i < stringArrayValue.Length; i++)
				{
					var itemValueId = stringArrayValue[i];
					if (!validIds.Contains(itemValueId))
					{
						containsNotValidIds = true;
						break;
					}
				}
				if (containsNotValidIds)
				{
					// The capacity is Length - 1 because at least one entry is known to be
					// dropped.
					var resultItems = new List<string>(stringArrayValue.Length - 1);
					for (int i = 0; i < stringArrayValue.Length; i++)
					{
						var itemValueId = stringArrayValue[i];
						if (validIds.Contains(itemValueId))
						{
							resultItems.Add(itemValueId);
						}
					}
					stringArrayValue = resultItems.ToArray();
				}
				return stringArrayValue;
			}

			public override object ToRawValue(object value)
			{
				// Null becomes an empty array, meaning nothing is selected.
				return value ?? new string[] { };
			}
		}

		class ListOfValuesParameterConverter : ParameterConverter
		{
			public ListOfValuesParameterConverter(IAdmParameterListOfValues admParameter, bool valueRefsAllowed, ParameterConvert owner)
				: base(admParameter, valueRefsAllowed, owner)
			{
			}

			public override ParameterInfo GetParameterInfo()
			{
				var adaxesAdmParameter = (IAdmParameterListOfValues)AdmParameter;
				IAdmParameterPredefinedValue[] adaxesAdmParameterValues = adaxesAdmParameter.Values;
				ParameterPredefinedValue[] predefinedValues;
				if (adaxesAdmParameterValues == null)
				{
					// A parameter without predefined values gets an empty array rather than null.
					predefinedValues = new ParameterPredefinedValue[] { };
				}
				else
				{
					predefinedValues = new ParameterPredefinedValue[adaxesAdmParameterValues.Length];
					for (int i = 0; i < adaxesAdmParameterValues.Length; i++)
					{
						var value = adaxesAdmParameterValues[i];
						predefinedValues[i] = new ParameterPredefinedValue(value.DisplayName, value.ID, value.IsDefault);
					}
				}
					
				return new ParameterListInfo(
					adaxesAdmParameter.ID,
					adaxesAdmParameter.Name,
					adaxesAdmParameter.DisplayName,
					adaxesAdmParameter.DefaultValue,
					adaxesAdmParameter.Hint,
					adaxesAdmParameter.HelpText,
					predefinedValues,
					adaxesAdmParameter.AllowCustomValue,
					adaxesAdmParameter.AllowEmptyValue
				);
			}

			/// <summary>
			/// The raw value is rendered as display text by the parameter. If that throws, the
			/// invariant-culture string is used instead, and a string starting with
			/// "ADAXESVALUEID:" (compared ignoring case) yields the parameter's DefaultValue in its
			/// place. Fallback results skip the predefined-value lookup.
			/// </summary>
			public override object FromRawValue(object rawValue)
			{
				var adaxesAdmParameter = (IAdmParameterListOfValues)AdmParameter;
				string rawValueDisplayValue;
				try
				{
					rawValueDisplayValue = ((IAdmParameter)adaxesAdmParameter).ValueToString(rawValue, ADM_VALUETARGET_ENUM.ADM_VALUE_TARGET_DISPLAY);
				}
			    catch (Exception)
				{
                    rawValueDisplayValue = Convert.ToString(rawValue, System.Globalization.CultureInfo.InvariantCulture);
                    if (rawValueDisplayValue.StartsWith("ADAXESVALUEID:", StringComparison.OrdinalIgnoreCase))
					{
					    return adaxesAdmParameter.DefaultValue;
					}
					return rawValueDisplayValue;
				}

				// A display text that matches a predefined value is replaced by its ID. For
				// example, "Sales" for a value with ID "v1" gives "v1". Unmatched text is returned
				// as custom text.
				var predefinedValue = adaxesAdmParameter.GetPredefinedValue(rawValueDisplayValue);
				if (predefinedValue != null)
				{
					return predefinedValue.ID;
				}
				return rawValueDisplayValue;
			}

			public override object ToRawValue(object value)
			{
				var adaxesAdmParameter = (IAdmParameterListOfValues)AdmParameter;
				// The value must be null or a string; any other type makes this cast throw.
				var predefinedValue = adaxesAdmParameter.GetPredefinedValue((string)value);
				if (predefinedValue != null)
				{
					// A predefined value's ID is returned unescaped, ahead of the value-reference
					// check below.
					return predefinedValue.ID;
				}

				if (!ValueRefsAllowed)
				{
					string stringValue = value as string;
					if (!string.IsNullOrEmpty(stringValue))
					{
						return AdmValueReferenceUtils.Instance.Escape(stringValue);
					}
				}
				return value ?? string.Empty;
			}
		}

		class DateTimeParameterConverter : ParameterConverter
		{
			public DateTimeParameterConverter(IAdmParameterDateTime admParameter, bool valueRefsAllowed, ParameterConvert owner)
				: base(admParameter, valueRefsAllowed, owner)
			{
			}

			public override ParameterInfo GetParameterInfo()
			{
				var adaxesAdmParameter = (IAdmParameterDateTime)AdmParameter;
				return new ParameterDateTimeInfo(
					adaxesAdmParameter.ID,
					adaxesAdmParameter.Name,
					adaxesAdmParameter.DisplayName,
					adaxesAdmParameter.DefaultValue,
					adaxesAdmParameter.Hint,
					adaxesAdmParameter.HelpText,
					adaxesAdmParameter.AllowChangeTime,
					adaxesAdmParameter.MinDate,
					adaxesAdmParameter.MaxDate
				);
			}

			public override object FromRawValue(object rawValue)
			{
				if (ValueRefsAllowed)
				{
					var stringValue = rawValue as string;
					// When references are allowed, a string holding a value-reference expression
					// is kept as text instead of being parsed as a date.
					if (stringValue != null && ValueReferenceExpression.ContainsValueReferences(stringValue))
					{
						return stringValue;
					}
				}
				try
				{
					// Other values are parsed with the GeneralizedTime syntax converter. Any
					// failure, such as an unparseable string, gives null rather than an exception.
					return PropertyValueConverter.GetConverter(NtdsSyntax.GeneralizedTime).ConvertFromOtherAdsType(rawValue);
				}
                catch (Exception)
				{
					return null;
				}
			}

			public override object ToRawValue(object value)
			{
				// Date values are stored as given; null becomes an empty string.
				return value ?? string.Empty;
			}
		}

		class LdapFilterParameterConverter : ParameterConverter
		{
			public LdapFilterParameterConverter(IAdmParameterLdapFilter admParameter, bool valueRefsAllowed, ParameterConvert owner)
				: base(admParameter, valueRefsAllowed, owner)
			{
			}

			public override ParameterInfo GetParameterInfo()
			{
				var adaxesAdmParameter = (IAdmParameterLdapFilter)AdmParameter;
				return new ParameterLdapFilterInfo(
					adaxesAdmParameter.ID,
					adaxesAdmParameter.Name,
					adaxesAdmParameter.DisplayName,
					adaxesAdmParameter.DefaultValue,
					adaxesAdmParameter.Hint,
					adaxesAdmParameter.HelpText,
					adaxesAdmParameter.AllowEmptyValue
				);
			}

			public override object FromRawValue(object rawValue)
			{
				// Filters are returned exactly as stored.
				return rawValue;
			}

			public override object ToRawValue(object value)
			{
				// Writing follows the same rule as text: non-empty strings are escaped unless
				// references are allowed, and null becomes an empty string.
				if (!ValueRefsAllowed)
				{
					string stringValue = value as string;
					if (!string.IsNullOrEmpty(stringValue))
					{
						return AdmValueReferenceUtils.Instance.Escape(stringValue);
					}
				}
				return value ?? string.Empty;
			}
		}

		class ADObjectParameterConverter : ParameterConverter
		{
			public ADObjectParameterConverter(IAdmParameterADObject admParameter, bool valueRefsAllowed, ParameterConvert owner)
				: base(admParameter, valueRefsAllowed, owner)
			{
			}

			public override ParameterInfo GetParameterInfo()
			{
				var adaxesAdmParameter = (IAdmParameterADObject)AdmParameter;
				object defaultValue = null;
				if (adaxesAdmParameter.DefaultValue != null)
				{
					// The default goes through FromRawValue, so it becomes an array of references,
					// or stays null when there is no default.
					defaultValue = FromRawValue(adaxesAdmParameter.DefaultValue);
				}
				SelectObjectParameters selectObjectParameters = null;
				var admSelectObjectParameters = adaxesAdmParameter.SelectObjectParameters;
				if (admSelectObjectParameters != null)
				{
					// Select-object settings are converted only when present; otherwise the info
					// carries null.
					selectObjectParameters = Owner.adsiConvert.FromAdmSelectObjectParameters(admSelectObjectParameters, ValueRefsAllowed);
				}
				var predefinedObjects = new List<PredefinedDirectoryObject>();
				var admPredefinedObjects = adaxesAdmParameter.PredefinedObjects;
				if (admPredefinedObjects != null)
				{
					for (int i = 0; i < admPredefinedObjects.Length; i++)
					{
						var admPredefinedObject = admPredefinedObjects[i];
						// Predefined objects that adsiConvert cannot convert, so that it returns
						// null, are left out of the list.
						var predefinedObject = Owner.adsiConvert.FromAdmPredefinedObject(admPredefinedObject, ValueRefsAllowed);
						if (predefinedObject != null)
						{
							predefinedObjects.Add(predefinedObject);
						}
					}
				}
				return new ParameterADObjectInfo(
					adaxesAdmParameter.ID,
					adaxesAdmParameter.Name,
					adaxesAdmParameter.DisplayName,
					defaultValue,
					adaxesAdmParameter.Hint,
					adaxesAdmParameter.HelpText,
					selectObjectParameters,
					adaxesAdmParameter.AllowEmptyValue,
					predefinedObjects.ToArray()
				);
			}

			public override object FromRawValue(object rawValue)
			{
				// Accepts a string array or a single string. Entries that cannot be parsed are
				// dropped. A single string gives a one-element or empty array, and null, an empty
				// string or any other type gives null.
				string[] objectsAsStrings = rawValue as string[];
				if (objectsAsStrings != null)
				{
					var refs = new List<DirectoryObjectReference>(objectsAsStrings.Length);
					foreach (var objectAsString in objectsAsStrings)
					{
						var objectRef = CreateDirectoryObjectReferenceFromString(objectAsString);
						if (objectRef != null)
						{
							refs.Add(objectRef);
						}
					}
					return refs.ToArray();
				}

				var objectAsString2 = rawValue as string;
				if (!string.IsNullOrEmpty(objectAsString2))
				{
					var objectRef = CreateDirectoryObjectReferenceFromString(objectAsString2);
					if (objectRef == null)
					{
						return new DirectoryObjectReference[] { };
					}
					return  new DirectoryObjectReference[] { objectRef };
				}
				return null;
			}

			public override object ToRawValue(object value)
			{
				if (value == null)
				{
					return new string[] { };
				}
				// The value must be an array of DirectoryObjectReference. Concrete references are
				// written as escaped ADS paths whatever the flag, templates are written as their
				// raw text, and any other reference type is skipped.
				DirectoryObjectReference[] objRefs = (DirectoryObjectReference[])value;
				var refs = new List<string>(objRefs.Length);
				for (int i = 0; i < objRefs.Length; i++)
				{
					var objRef = objRefs[i];
					switch (objRef.ReferenceType)
					{
						case DirectoryObjectReferenceType.DirectoryObject:
							string objRefAsString = ((ConcreteDirectoryObjectReference)objRef).Key.ToAdsPath().ToString();
							refs.Add(AdmValueReferenceUtils.Instance.Escape(objRefAsString));
							break;
						case DirectoryObjectReferenceType.Template:
							TemplateDirectoryObjectReference templObjRef = (TemplateDirectoryObjectReference)objRef;
							refs.Add(templObjRef.Template);
							break;
					}
				}
				return refs.ToArray();
			}

			/// <summary>
			/// Resolution order: null or empty gives null. When references are allowed, a string
			/// containing a value reference becomes a template. Otherwise a string that
			/// AdsPath.TryParse accepts is converted to a key through adsiConvert, and any other
			/// string is taken as a distinguished name.
			/// </summary>
			private DirectoryObjectReference CreateDirectoryObjectReferenceFromString(string objectAsString)
			{
				if (string.IsNullOrEmpty(objectAsString))
				{
					return null;
				}
				if (ValueRefsAllowed)
				{
					if (ValueReferenceExpression.ContainsValueReferences(objectAsString))
					{
						return new TemplateDirectoryObjectReference(objectAsString);
					}
				}
				try
				{
					AdsPath path;
					DirectoryObjectKey key;
					if (AdsPath.TryParse(objectAsString, out path))
					{
						key = Owner.adsiConvert.ToDirectoryObjectKey(path);
					}
					else
					{
						key = new DNDirectoryObjectKey(objectAsString);
					}
					return new ConcreteDirectoryObjectReference(key, null);
				}
                catch (Exception)
				{
					// Any exception while building the key yields null, so callers drop the entry
					// instead of failing the whole value.
					return null;
				}
			}
		}

		class PropertyNameParameterConverter : ParameterConverter
		{
			public PropertyNameParameterConverter(IAdmParameterPropertyName admParameter, bool valueRefsAllowed, ParameterConvert owner)
				: base(admParameter, valueRefsAllowed, owner)
			{
			}

			public override ParameterInfo GetParameterInfo()
			{
				var adaxesAdmParameter = (IAdmParameterPropertyName)AdmParameter;
				// The default goes through FromRawValue, so an empty default string becomes null.
				var defaultValue = FromRawValue(adaxesAdmParameter.DefaultValue);

				string[] objectClassNames = null;
				string[] propertyNames = null;

				// With all properties allowed, both lists stay null. With only class objects, the
				// stored GUIDs are converted to class names against the nearest service's schema.
				// With only selected properties, SpecificProperties is used as is. Any other
				// setting leaves both lists null.
				switch (adaxesAdmParameter.AvailableProperties)
				{
					case ADM_AVAILABLEPROPERTIES_ENUM.ADM_AVAILABLEPROPERTIES_ALLPROPERTIES://0
						break;
					case ADM_AVAILABLEPROPERTIES_ENUM.ADM_AVAILABLEPROPERTIES_ONLYCLASSOBJECTS://1
						objectClassNames = adaxesAdmParameter.ObjectTypeGuids;
						if (objectClassNames != null)
						{
							objectClassNames = Owner.schemaUtils.ConvertObjectClassGuidsToNames(Owner.GetAdaxesService().Schema, objectClassNames);
						}
						break;
					case ADM_AVAILABLEPROPERTIES_ENUM.ADM_AVAILABLEPROPERTIES_ONLYSELECTEDPROPERTIES://2
						propertyNames = adaxesAdmParameter.SpecificProperties;
						break;
				}

				return new ParameterPropertyNameInfo(
					adaxesAdmParameter.ID,
					adaxesAdmParameter.Name,
					adaxesAdmParameter.DisplayName,
					defaultValue,
					adaxesAdmParameter.Hint,
					adaxesAdmParameter.HelpText,
					objectClassNames,
					propertyNames,
					adaxesAdmParameter.AllowEmptyValue
				);
			}

			/// <summary>
			/// Only the empty string is changed, becoming null. Null, non-string values and
			/// non-empty strings are returned unchanged.
			/// </summary>
			public override object FromRawValue(object rawValue)
			{
				var rawValueAsString = rawValue as string;
				if (rawValueAsString == null)
				{
					return rawValue;
				}
				if (!string.IsNullOrEmpty(rawValueAsString))
				{
					return rawValue;
				}
				return null;
			}

			public override object ToRawValue(object value)
			{
				// Writing follows the text rule: non-empty strings are escaped unless references
				// are allowed, and null becomes an empty string.
				if (!ValueRefsAllowed)
				{
					string stringValue = value as string;
					if (!string.IsNullOrEmpty(stringValue))
					{
						return AdmValueReferenceUtils.Instance.Escape(stringValue);
					}
				}
				return value ?? string.Empty;
			}
		}
	}
}
