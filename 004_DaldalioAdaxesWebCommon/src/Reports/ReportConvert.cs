using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Parameters;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	/// <summary>
	/// Provides methods for converting reports in ADSI format (i.e. objects that implement
	/// the product's COM interfaces)
	/// to their counterparts used by MVC.
	/// </summary>
	public class ReportConvert : IReportConvert
	{
		private IAdsiConvert adsiConvert;
		private Parameters.IParameterConvert parameterConvert;

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportConvert"/> class.
		/// </summary>
		/// <param name="adsiConvert"> An ADSI <see cref="IAdsiConvert"/> object; cannot be null. </param>
		/// <param name="parameterConvert">  A <see cref="IParameterConvert"/> object; cannot be null. </param>
		/// <exception cref="ArgumentNullException"> If either of the parameters is null. </exception>
		public ReportConvert(IAdsiConvert adsiConvert, Parameters.IParameterConvert parameterConvert)
		{
			if (adsiConvert == null)
				throw new ArgumentNullException("adsiConvert");

			if (parameterConvert == null)
				throw new ArgumentNullException("parameterConvert");

			this.adsiConvert = adsiConvert;
			this.parameterConvert = parameterConvert;
		}

		#region IReportConvert Members

		#region Report Infos

		/// <summary>
		/// Creates a <see cref="ReportInfo" />.
		/// </summary>
		/// <param name="searchResult">
		/// An <see cref="AdmSearchResult" />. Cannot be null.
		/// </param>
		/// <returns>
		/// A ReportInfo instance or <c>null</c> if the specified search result is not a report.
		/// </returns>
		public ReportInfo CreateReportInfo(AdmSearchResult searchResult)
		{
			if (searchResult == null)
				throw new ArgumentNullException("searchResult");

			if (!searchResult.Properties.Contains("adm-ObjectID"))
				return null;

			// The attribute holds the 16-byte report id; a value of any other length makes the
			// Guid constructor throw.
			byte[] reportIdValue = (byte[])searchResult.Properties["adm-ObjectID"].Value;

			Guid id = new Guid(reportIdValue);
			string name = searchResult.Name;

			bool disabled = false;
			if (searchResult.Properties.Contains("adm-Enabled"))
				disabled = !((bool)searchResult.Properties["adm-Enabled"].Value);

			byte[] objectGuidValue = null;
			if (searchResult.Properties.Contains("objectGuid"))
				objectGuidValue = (byte[])searchResult.Properties["objectGuid"].Value;

			AdsLargeInteger usnChangedValue = null;
			if (searchResult.ContainsProperty("uSNChanged"))
				usnChangedValue = new AdsLargeInteger((long)searchResult.Properties["uSNChanged"].Value);

			// The result is only a change marker combining object identity and update sequence
			// number, not the actual USN; two versions with the same value are treated as
			// unchanged.
			int usnChanged = CalculateUsnChanged(objectGuidValue, usnChangedValue);

			return new ReportInfo(id, name, disabled, usnChanged);
		}

		/// <summary>
		/// Creates a <see cref="ReportInfo" />.
		/// </summary>
		/// <param name="rawReport">
		/// A raw <see cref="IAdmReport" />. Cannot be null.
		/// </param>
		/// <param name="chartType">
		/// Report chart type:
		/// <list type="bullet">
		///		<item><description><c>null</c> if a report is not a chart;</description></item>
		///		<item><description><see cref="ADM_REPORTCHARTTYPE_ENUM.ADM_RCT_DEFAULT" /> or a returned list item object is null, if a report is a chart section.</description></item>
		/// </list>
		/// </param>
		/// <returns> A ReportInfo instance. </returns>
		public ReportInfo CreateReportInfo(IAdmReport rawReport, ADM_REPORTCHARTTYPE_ENUM? chartType)
		{
			if (rawReport == null)
				throw new ArgumentNullException("rawReport");

			Guid id = new Guid(rawReport.ReportId);
			string name = rawReport.ReportName;
			bool disabled = rawReport.Disabled;

			byte[] objectGuidValue;
			try
			{
				// Reading through IADs throws when the property is absent from the cache, so a
				// missing value is treated as null and simply left out of the change marker.
				objectGuidValue = (byte[])((IADs)rawReport).Get("objectGuid");
			}
			catch (Exception)
			{
				objectGuidValue = null;
			}

			IADsLargeInteger usnChangedValue;
			try
			{
				usnChangedValue = (IADsLargeInteger)((IADs)rawReport).Get("uSNChanged");
			}
			catch (Exception)
			{
				usnChangedValue = null;
			}

			int usnChanged = CalculateUsnChanged(objectGuidValue, usnChangedValue);

			return new ReportInfo(id, name, disabled, usnChanged, chartType);
		}

		#endregion Report Infos

		#region ReportScope

		/// <summary>
		/// Creates a report scope info object from a raw object.
		/// </summary>
		/// <param name="rawScope">
		/// A raw report scope object. Cannot be null.
		/// </param>
		/// <param name="valueRefsAllowed">
		/// Defines whether references to named values (like #mui(STR:xyz)) are allowed in a report argument. If
		/// true, then it is assumed that the caller code doesn't need an actual object that will be passed
		/// as an argument to an appropriate method of the report, but only needs to provide a user interface.
		/// So, all the operations that are faster without resolving named values will be done (like getting
		/// values of the parameters: their values still may contain named value references in any case).
		/// </param>
		/// <returns>
		/// A <see cref="ReportScope"/> instance.
		/// </returns>
		public ReportScope FromRawScope(IAdmReportScope rawScope, bool valueRefsAllowed)
		{
			if (rawScope == null)
				throw new ArgumentNullException("rawScope");

			string id;
			Guid guidId;
			// Guid ids are normalized to the lowercase hyphenated "D" form so the same scope
			// compares equal whatever casing or braces the raw id used; non-Guid ids pass through
			// as they are.
			if (Guid.TryParse(rawScope.ID, out guidId))
			{
				id = guidId.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				id = rawScope.ID;
			}

			DirectoryObjectReference specificBaseObject = adsiConvert.ToDirectoryObjectReference(rawScope.SpecificBaseObject, valueRefsAllowed);

			PredefinedDirectoryObject[] baseObjects = FromRawPredefinedObjects(rawScope.PredefinedBaseObjects, valueRefsAllowed);

			SelectObjectParameters parametersForBaseObjectSelection = null;
			IAdmSelectObjectParameters rawParams = rawScope.ParametersForBaseObjectSelection;
			if (rawParams != null)
			{
				parametersForBaseObjectSelection = adsiConvert.FromAdmSelectObjectParameters(rawParams, valueRefsAllowed);
			}

			// Only a subtree search maps to "include all descendants"; every other search scope
			// value becomes false.
			ReportScopeIncludeOptions includeOptions = new ReportScopeIncludeOptions(
				rawScope.IncludeOptions.Scope == ADS_SCOPEENUM.ADS_SCOPE_SUBTREE,
				rawScope.IncludeOptions.AllowChangeScope,
				rawScope.IncludeOptions.ScopeTitle);

			PredefinedDirectoryObject[] items = FromRawPredefinedObjects(rawScope.BaseObjects, valueRefsAllowed);

			return new ReportScope(
					id,
					rawScope.Type,
					rawScope.Title,
					rawScope.ListItemText,
					specificBaseObject,
					rawScope.UseSpecificBaseObject,
					baseObjects,
					rawScope.AllowSelectingBaseObject,
					parametersForBaseObjectSelection,
					includeOptions,
					rawScope.UseByDefault,
					items);
		}

		#endregion ReportScope

		#region ReportArguments

		/// <summary>
		/// Creates report arguments info object from a raw object.
		/// </summary>
		/// <param name="rawArguments">
		/// A raw report arguments object. Cannot be null.
		/// </param>
		/// <param name="valueRefsAllowed">
		/// Defines whether references to named values (like #mui(STR:xyz)) are allowed in a report
		/// arguments and its scope. If true, then it is assumed that the caller code doesn't need an
		/// actual object that will be passed as an argument to an appropriate method of the report, but
		/// only needs to provide a user interface. So, all the operations that are faster without resolving 
		/// named values will be done (like getting a report scope and its properties and like getting values
		/// of the parameters: their values still may contain named value references in any case).
		/// </param>
		/// <returns>
		/// An <see cref="ReportArguments"/> instance.
		/// </returns>
		public ReportArguments FromRawArguments(IAdmReportArguments rawArguments, bool valueRefsAllowed)
		{
			if (rawArguments == null)
				throw new ArgumentNullException("rawArguments");

			IAdmReportArguments arguments = rawArguments;

			// When references are not allowed, the whole arguments object is replaced by a
			// resolved copy before anything is read, so the scope and parameter values below come
			// from the resolved object. References that cannot be resolved are ignored here.
			if (!valueRefsAllowed)
			{
				// resolve named references in whole report parameters arguments object
				// (including value base object of a scope)
				string[] unresolvedValueRefs;
				arguments = arguments.ResolveValueReferences(out unresolvedValueRefs);
			}

			ReportScope scope = null;
			IAdmReportScope rawScope = arguments.Scope;
			if (rawScope != null)
			{
				scope = FromRawScope(rawScope, valueRefsAllowed);
			}

			string[] parameterNames = arguments.GetAllParameterNames(true);
			List<ParameterBaseValue> parameters = new List<ParameterBaseValue>(parameterNames.Length);
			for (int i = 0; i < parameterNames.Length; ++i)
			{
				// Parameters that yield null (unknown, no value and no default, or unresolvable)
				// are dropped, so the result can be shorter than the list of names.
				ParameterBaseValue parameterValue = CreateParameterValue(arguments, parameterNames[i], valueRefsAllowed);
				if (parameterValue != null)
				{
					parameters.Add(parameterValue);
				}
			}

			string[] columnNames = null;
			object[] columns = arguments.Columns;
			if (columns != null)
			{
				columnNames = ToColumnNames(columns);
			}

			return new ReportArguments(scope, parameters.ToArray(), columnNames, arguments.PreloadDataForChart, valueRefsAllowed);
		}

		/// <summary>
		/// Creates report arguments raw object from info object.
		/// </summary>
		/// <param name="arguments">
		/// A report arguments info object. Cannot be null.
		/// </param>
		/// <param name="configuration">
		/// A report configuration wrapper object. Columns identifiers from the 
		/// arguments object will be resolved using columns from the configuration
		/// and will be set in the new raw arguments object. Cannot be null.
		/// </param>
		/// <returns>
		/// A <see cref="IAdmReportArguments"/> instance.
		/// </returns>
		public IAdmReportArguments ToRawArguments(ReportArguments arguments, IAdmReportConfigurationWrapper configuration)
		{
			if (arguments == null)
				throw new ArgumentNullException("arguments");
			if (configuration == null)
				throw new ArgumentNullException("configuration");

			IAdmReportConfiguration rawConfiguration = configuration.GetWrappedObject();
			IAdmReportArguments rawArguments = rawConfiguration.CreateReportArguments();

			ReportScope scope = arguments.Scope;
			if (scope != null)
			{
				IAdmReportScope rawScope = rawConfiguration.CreateScope(scope.Type);
				CopyToRawScope(rawScope, scope);
				rawArguments.Scope = rawScope;
			}

			// Keys compare ignoring case, and when the generator lists the same name twice only
			// the first parameter is kept.
			Dictionary<string, IAdmReportParameter> rawParameters = new Dictionary<string, IAdmReportParameter>(StringComparer.OrdinalIgnoreCase);
			IAdmReportParameter[] currentRawParameters = rawConfiguration.Generator.Parameters;
			if (currentRawParameters != null)
			{
				foreach (IAdmReportParameter tempParam in currentRawParameters)
				{
					if (tempParam != null)
					{
						if (!rawParameters.ContainsKey(tempParam.Name))
							rawParameters.Add(tempParam.Name, tempParam);
					}
				}
			}

			// Argument values whose names the generator does not define are silently skipped
			// rather than set.
			foreach (ParameterBaseValue paramVal in arguments.Parameters)
			{
				IAdmReportParameter rawParam;
				if (rawParameters.TryGetValue(paramVal.Name, out rawParam))
				{
					object innerValue = paramVal.GetValue();
					object rawParamValue = parameterConvert.ToRawParameterValue(innerValue, rawParam, arguments.ValueRefsAllowed);
					rawArguments.SetParameterValue(paramVal.Name, rawParamValue);
				}
			}

			// Each identifier is resolved against the generator's columns in order, so raw column
			// positions match the order in the arguments.
			object[] rawColumns = new object[arguments.Columns.Count];
			IAdmReportColumns availableColumns = rawConfiguration.Generator.Columns;
			int index = 0;
			foreach (string columnId in arguments.Columns)
			{
				rawColumns[index] = availableColumns.GetColumnByIdentifier(columnId);
				index++;
			}

			rawArguments.Columns = rawColumns;

			return rawArguments;
		}

		/// <summary>
		/// Converts an item from <see cref="ReportArguments.Columns"/> or an item of raw array
		/// of the <see cref="IAdmReportArguments.Columns"/> property to its string identifier.
		/// </summary>
		/// <param name="column">
		/// An item from an instance of <see cref="ReportArguments.Columns"/> property or an item of raw array of the
		/// <see cref="IAdmReportArguments.Columns"/> property.
		/// </param>
		/// <returns>A column string identifier.</returns>
		public string ToColumnName(object column)
		{
			IAdmReportCustomColumn customColumn = column as IAdmReportCustomColumn;
			if (customColumn != null)
			{
				return customColumn.ID;
			}
			// A custom column yields its ID; a plain string is returned as is; anything else gives
			// null.
			return column as string; // string, null or an unknown object
		}

		/// <summary>
		/// Converts items from an array of <see cref="IAdmReportArguments.Columns"/> to 
		/// a string array of columns identifiers.
		/// </summary>
		/// <param name="columns">
		/// A raw array of report arguments columns, one of items of
		/// <see cref="IAdmReportArguments.Columns"/>.
		/// </param>
		/// <returns>
		/// A string array of columns identifiers.
		/// </returns>
		public string[] ToColumnNames(object[] columns)
		{
			// Null items and items that give no name are skipped, so the result can be shorter
			// than the input; the array itself must not be null.
			List<string> columnNames = new List<string>(columns.Length);
			for (int i = 0; i < columns.Length; ++i)
			{
				object column = columns[i];
				if (column != null)
				{
					string columnName = ToColumnName(column);
					if (columnName != null)
						columnNames.Add(columnName);
				}
			}

			return columnNames.ToArray();
		}

		#endregion ReportArguments

		#endregion IReportConvert Members

		#region Internal Methods

		/// <summary>
		/// Each present part is XORed into zero, so with neither part the result is 0 and with only
		/// one part it equals that part's hash.
		/// </summary>
		private int CalculateUsnChanged(byte[] objectGuidValue, IADsLargeInteger usnChangedValue)
		{
			int usnChanged = 0;

			if (objectGuidValue != null)
			{
				Guid objectGuid = new Guid(objectGuidValue);
				usnChanged = usnChanged ^ objectGuid.GetHashCode();
			}

			if (usnChangedValue != null)
			{
				usnChanged = usnChanged ^ AdsLargeIntegerComparer.Instance.GetHashCode(usnChangedValue);
			}
			return usnChanged;
		}

		private ParameterBaseValue CreateParameterValue(IAdmReportArguments rawArguments, string parameterName, bool valueRefsAllowed)
		{
			IAdmParameter param = rawArguments.GetParameter(parameterName);
			// Names without a parameter definition, such as the value base object, are skipped.
			if (param == null)
				return null; // skip unknown parameters, e.g. value base object

			// do not resolve named references if any allowed
			object rawValue = rawArguments.GetParameterValueAsIs(parameterName);
			if (rawValue == null)
			{
				// if a raw value is null, try to return a not null parameter's default value
				rawValue = param.DefaultValue;

				// If a parameter's default value is not defined, then the parameter
				// should not be included in values that are returned to
				// a data source - this is needed for cases when no default values are
				// defined, so that mandatory dropdown lists work properly on UI.
				if (rawValue == null)
					return null;
			}

			// do not return/serialize/send raw value refs to UI
			rawValue = parameterConvert.FromRawParameterValue(rawValue, param, valueRefsAllowed);

			// a raw value can contain references to value templates or named values
			// that cannot be resolved and no any string representation can be determined -
			// for example a reference to #objectXYZ or a reference to a non existing named value
			if (rawValue == null)
				return null;

			return new ParameterValue<object>(param.Type, parameterName, rawValue);
		}

		/// <summary>
		/// Writes every scope field into a raw scope created by the configuration; the specific
		/// base object and selection parameters are written only when set, otherwise the raw
		/// defaults stay.
		/// </summary>
		private void CopyToRawScope(IAdmReportScope rawScope, ReportScope scope)
		{
			rawScope.ID = scope.Id;
			rawScope.Title = scope.Title;
			rawScope.ListItemText = scope.ListItemText;

			rawScope.UseSpecificBaseObject = scope.UseSpecificBaseObject;
			if (scope.SpecificBaseObject != null)
			{
				rawScope.SpecificBaseObject = adsiConvert.ToAdmObjectReference(scope.SpecificBaseObject);
			}

			rawScope.PredefinedBaseObjects = ToRawPredefinedObjects(scope.PredefinedBaseObjects, rawScope);

			rawScope.AllowSelectingBaseObject = scope.AllowSelectingBaseObject;
			if (scope.ParametersForBaseObjectSelection != null)
			{
				rawScope.ParametersForBaseObjectSelection = adsiConvert.ToAdmSelectObjectParameters(scope.ParametersForBaseObjectSelection);
			}

			if (scope.IncludeOptions != null)
			{
				CopyToRawReportScopeIncludeOptions(rawScope.IncludeOptions, scope.IncludeOptions);
			}

			// a special default value (like from MS Exchange or Active Directory products):
			// a sub scope with an empty list of items requires a predefined item - site base container ('<siteBase>')
			// if there is no any item defined, then completely default scope's predefined items to available at
			// run-time automatically
			if (scope.BaseObjects.Count == 0 && scope.Type == ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_SUB && !rawScope.UseSpecificBaseObject)
			{
				IAdmReportPredefinedObject rawObject = rawScope.CreateBaseObject();
				rawScope.BaseObjects = new IAdmReportPredefinedObject[] { rawObject };
			}
			else
			{
				rawScope.BaseObjects = ToRawPredefinedObjects(scope.BaseObjects, rawScope);
			}

			rawScope.UseByDefault = scope.UseByDefault;
		}

		private void CopyToRawReportScopeIncludeOptions(IAdmReportScopeIncludeOptions rawOptions, ReportScopeIncludeOptions options)
		{
			// Anything other than all descendants maps to one-level search, so only these two
			// scopes survive a round trip.
			rawOptions.Scope = options.IncludeAllDescendants ? ADS_SCOPEENUM.ADS_SCOPE_SUBTREE : ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
			rawOptions.AllowChangeScope = options.AllowChangeScope;
			rawOptions.ScopeTitle = options.ScopeTitle;
		}

		/// <summary>
		/// A null input gives an empty array, never null; null items and items that convert to null
		/// are dropped.
		/// </summary>
		private PredefinedDirectoryObject[] FromRawPredefinedObjects(IAdmReportPredefinedObject[] admObjects, bool valueRefsAllowed)
		{
			if (admObjects == null)
				return new PredefinedDirectoryObject[0];

			List<PredefinedDirectoryObject> predefinedObjs = new List<PredefinedDirectoryObject>(admObjects.Length);
			for (int i = 0; i < admObjects.Length; ++i)
			{
				IAdmPredefinedObject admObject = admObjects[i];
				if (admObject != null)
				{
					PredefinedDirectoryObject predefinedObject = adsiConvert.FromAdmPredefinedObject(admObject, valueRefsAllowed);
					if (predefinedObject != null)
					{
						predefinedObjs.Add(predefinedObject);
					}
				}
			}

			return predefinedObjs.ToArray();
		}

		private IAdmReportPredefinedObject[] ToRawPredefinedObjects(IReadOnlyList<PredefinedDirectoryObject> predefinedDirectoryObjs, IAdmReportScope rawScope)
		{
			// Each raw object is created by the target scope itself before copying, and null
			// entries are skipped.
			List<IAdmReportPredefinedObject> admObjs = new List<IAdmReportPredefinedObject>(predefinedDirectoryObjs.Count);
			foreach (PredefinedDirectoryObject obj in predefinedDirectoryObjs)
			{
				if (obj != null)
				{
					IAdmReportPredefinedObject admObject = rawScope.CreateBaseObject();
					adsiConvert.CopyToAdmPredefinedObject(obj, admObject);
					admObjs.Add(admObject);
				}
			}

			return admObjs.ToArray();
		}

		#endregion Internal Methods
	}
}
