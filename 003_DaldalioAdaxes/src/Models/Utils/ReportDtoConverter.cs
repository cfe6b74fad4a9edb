/*
 * Converts report arguments in both directions between the ADSI interop form and the web DTO form.
 * ToDto reads the scope, parameter values and selected columns from an IAdmReportArguments,
 * resolving value references first if they are not allowed, and packs them into a
 * ReportArgumentsDto. FromDto asks the report configuration for new arguments and scope objects
 * and copies the scope fields into them. It then sets only the parameter values whose names the
 * configuration's generator defines, and maps column identifiers back to generator columns. In
 * both directions, parameter values pass through ParameterDtoConverter with the same
 * value-references flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Utils
{
	public static class ReportDtoConverter
	{
		/// <summary>
		/// Extension method on report arguments. valRefsAllowed decides whether value references
		/// are kept or resolved before conversion, and the flag is stored in the result so FromDto
		/// converts the parameters back the same way.
		/// </summary>
		public static ReportArgumentsDto ToDto(
			this IAdmReportArguments reportArgs, bool valRefsAllowed, IAdmServiceContext context)
		{
			if (reportArgs == null)
				throw new ArgumentNullException(nameof(reportArgs));

			IAdmReportArguments args = reportArgs;
			// When references are not allowed, the method works on the arguments returned by
			// ResolveValueReferences instead of the input, and the out value is ignored.
			if (!valRefsAllowed)
			{
				args = args.ResolveValueReferences(out _);
			}

			// The scope stays null when the arguments have none, and FromDto then leaves the scope
			// as the configuration created it.
			ReportScopeDto scope = null;
			IAdmReportScope admScope = args.Scope;
			if (admScope != null)
			{
				scope = ReportScopeDto.Create(admScope, valRefsAllowed, context);
			}

			// A null list of names is treated as empty, which gives an empty parameter array.
			string[] rawParameterNames = args.GetAllParameterNames(true) ?? Array.Empty<string>();
			var parameters = new List<Models.Parameters.ParameterValueDtoBase>(rawParameterNames.Length);
			foreach (string paramName in rawParameterNames)
			{
				Models.Parameters.ParameterValueDtoBase paramValue = 
					CreateParameterValue(args, paramName, valRefsAllowed, context);
				// A parameter comes back null when it is unknown or has neither a value nor a
				// default, and it is then left out, so the array can be shorter than the list of
				// names.
				if (paramValue != null)
				{
					parameters.Add(paramValue);
				}
			}

			// The columns stay null when the arguments have no column list, and FromDto then skips
			// setting columns; the HashSet also drops duplicate identifiers, so their order is not
			// kept.
			HashSet<string> columns = null;
			var rawColumns = args.Columns;
			if (rawColumns != null)
			{
				columns = new HashSet<string>(ToDtoColumnNames(rawColumns));
			}

			return new ReportArgumentsDto(
				scope,
				parameters.ToArray(),
				columns,
				args.PreloadDataForChart,
				valRefsAllowed);
		}

		/// <summary>
		/// Builds new arguments for admConfig from the DTO and throws on a null dto or admConfig.
		/// context is used only for parameter conversion.
		/// </summary>
		public static IAdmReportArguments FromDto(
			ReportArgumentsDto dto, IAdmReportConfiguration admConfig, IAdmServiceContext context)
		{
			if (dto == null)
				throw new ArgumentNullException(nameof(dto));
			if (admConfig == null)
				throw new ArgumentNullException(nameof(admConfig));

			IAdmReportArguments reportArgs = admConfig.CreateReportArguments();
			reportArgs.PreloadDataForChart = dto.PreloadDataForChart;

			ReportScopeDto scopeDto = dto.Scope;
			if (scopeDto != null)
			{
				// The scope object comes from the configuration for the DTO's scope type and is
				// filled completely before it is assigned to the arguments.
				IAdmReportScope rawScope = admConfig.CreateScope(scopeDto.Type);
				FromDtoScope(rawScope, scopeDto);
				reportArgs.Scope = rawScope;
			}

			// NOTE: Even if the parameter value doesn't take part in the command
			// (but just happened to be in the report parameters dictionary), sending
			// them doesn't lead to any issues and simplifies the logic.

			// NOTE: Any parameter value that we won't set here will be initialized
			// with the parameter's default value inside the report.

			// We use the generator's parameters here instead of the arguments' parameters
			// since it has all available parameter definitions for the given configuration.
			var parametersByName = new Dictionary<string, IAdmReportParameter>(StringComparer.OrdinalIgnoreCase);
			// Names are compared without regard to case, null entries are skipped and the first
			// definition of a name wins; for example, generator parameters "Days" and "days" give
			// a single entry, the first one.
			IAdmReportParameter[] rawParameters = admConfig.Generator.Parameters;
			if (rawParameters != null)
			{
				foreach (IAdmReportParameter rawParameter in rawParameters)
				{
					if (rawParameter != null && !parametersByName.ContainsKey(rawParameter.Name))
					{
						parametersByName.Add(rawParameter.Name, rawParameter);
					}
				}
			}

			foreach (Models.Parameters.ParameterValueDtoBase paramValue in dto.Parameters)
			{
				// A DTO value whose name the generator does not define is dropped without an
				// error.
				if (!parametersByName.TryGetValue(paramValue.Name, out IAdmReportParameter rawParameter))
					continue;

				// NOTE: Converting object references to be passed for an adaptor.
				object paramRawValue = Models.Parameters.ParameterDtoConverter.ToRawParameterValue(
					paramValue.GetValue(), rawParameter, dto.ValueRefsAllowed, context);

				reportArgs.SetParameterValue(paramValue.Name, paramRawValue);
			}

			// With no column list in the DTO, the arguments keep the columns the configuration
			// gave them.
			if (dto.Columns == null)
				return reportArgs;

			// Columns are mapped in the DTO's enumeration order, and whatever
			// GetColumnByIdentifier returns for each identifier is stored without a check.
			var rawColumns = new object[dto.Columns.Count];
			IAdmReportColumns generatorColumns = admConfig.Generator.Columns;
			int i = 0;
			foreach (string column in dto.Columns)
			{
				rawColumns[i] = generatorColumns.GetColumnByIdentifier(column);
				i++;
			}
			reportArgs.Columns = rawColumns;
			return reportArgs;
		}

		/// <summary>
		/// Returns null when the parameter is unknown or when both its stored value and its default
		/// are null; otherwise it converts the raw value with ParameterDtoConverter and wraps it in
		/// an object-typed DTO.
		/// </summary>
		private static Models.Parameters.ParameterValueDtoBase CreateParameterValue(
			IAdmReportArguments reportArgs, string parameterName, bool valRefsAllowed, IAdmServiceContext serviceContext)
		{
			IAdmParameter param = reportArgs.GetParameter(parameterName);
			if (param == null)
			{
				return null;
			}

			object rawParamValue = reportArgs.GetParameterValueAsIs(parameterName);
			if (rawParamValue == null)
			{
				// NOTE: Take the default value instead.
				rawParamValue = param.DefaultValue;
				if (rawParamValue == null)
				{
					return null;
				}
			}

			rawParamValue = Models.Parameters.ParameterDtoConverter.FromRawParameterValue(
				rawParamValue, param, valRefsAllowed, serviceContext);

			// This is a numeric cast, so the DTO ParameterType values must match the interop
			// parameter type values one for one.
			return new Models.Parameters.ParameterValueDto<object>(
				(Models.Parameters.ParameterType)param.Type, parameterName, rawParamValue);
		}
		
		/// <summary>
		/// A custom column is identified by its ID, and any other column is used only if it is a
		/// string; anything else gives null.
		/// </summary>
		public static string ToDtoColumnName(object column)
		{
			if (column is IAdmReportCustomColumn customColumn)
			{
				return customColumn.ID;
			}

			return column as string;
		}

		/// <summary>
		/// Null or empty input gives an empty array, and null entries and columns without a string
		/// identifier are skipped; for example, ["name", null, 5] gives ["name"].
		/// </summary>
		public static string[] ToDtoColumnNames(object[] columns)
		{
			if (columns.IsNullOrEmpty())
				return Array.Empty<string>();

			var result = new List<string>(columns.Length);
			foreach (var rawColumn in columns)
			{
				if (rawColumn == null)
					continue;

				string column = ToDtoColumnName(rawColumn);
				if (column != null)
				{
					result.Add(column);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Copies the DTO scope onto a scope that the configuration has just created.
		/// UseSpecificBaseObject must be set before the base-object fallback below, because that
		/// fallback reads it.
		/// </summary>
		private static void FromDtoScope(IAdmReportScope rawScope, ReportScopeDto scope)
		{
			rawScope.ID = scope.Id;
			rawScope.Title = scope.Title;
			rawScope.ListItemText = scope.ListItemText;

			rawScope.UseSpecificBaseObject = scope.UseSpecificBaseObject;
			// A null specific base object clears the property explicitly rather than keeping what
			// the new scope had.
			if (scope.SpecificBaseObject != null)
			{
				var rawObjRef = new AdmObjectReference();
				AdmObjectReferenceExtensions.FromDto(rawObjRef, scope.SpecificBaseObject);

				rawScope.SpecificBaseObject = rawObjRef;
			}
			else
			{
				rawScope.SpecificBaseObject = null;
			}
			rawScope.PredefinedBaseObjects = 
				ToRawPredefinedObjects(scope.PredefinedBaseObjects, rawScope);

			rawScope.AllowSelectingBaseObject = scope.AllowSelectingBaseObject;
			// Selection parameters and include options are written only when the DTO has them;
			// otherwise the scope keeps the values CreateScope gave it.
			if (scope.ParametersForBaseObjectSelection != null)
			{
				rawScope.ParametersForBaseObjectSelection = 
					AdsiConvert.FromDtoSelectObjectParameters(scope.ParametersForBaseObjectSelection);
			}

			if (scope.IncludeOptions != null)
			{
				CopyToRawReportScopeIncludeOptions(rawScope.IncludeOptions, scope.IncludeOptions);
			}

			// Base objects without an object reference are dropped before conversion, so they also
			// count as missing for the fallback check.
			var baseObjects = new List<PredefinedDirectoryObjectDto>(scope.BaseObjects.Length);
			baseObjects.AddRange(scope.BaseObjects.Where(x => x.ObjectReference != null));
			// For example, a location scope with no specific base object and no referenced base
			// objects gets a single default object from CreateBaseObject; in every other case,
			// zero referenced base objects give an empty array.
			if (baseObjects.Count == 0 && scope.Type == ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION &&
			    !rawScope.UseSpecificBaseObject)
			{
				// NOTE: Fallback to "None" base object that is supported for location-based report scope.
				// It is needed to support specific, but not described in the DTO, case, where there are
				// no base objects specified.
				IAdmReportPredefinedObject rawBaseObject = rawScope.CreateBaseObject();
				rawScope.BaseObjects = new[] { rawBaseObject };
			}
			else
			{
				rawScope.BaseObjects = ToRawPredefinedObjects(baseObjects, rawScope);
			}

			rawScope.UseByDefault = scope.UseByDefault;
		}

		private static void CopyToRawReportScopeIncludeOptions(
			IAdmReportScopeIncludeOptions rawOptions, ReportScopeIncludeOptionsDto options)
		{
			// IncludeAllDescendants selects a subtree search; otherwise only the direct children
			// of the base object are included.
			rawOptions.Scope = options.IncludeAllDescendants
				? ADS_SCOPEENUM.ADS_SCOPE_SUBTREE
				: ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
			rawOptions.AllowChangeScope = options.AllowChangeScope;
			rawOptions.ScopeTitle = options.ScopeTitle;
		}

		/// <summary>
		/// Creates one scope base object with CreateBaseObject for each non-null DTO entry and
		/// fills it through AdsiConvert; null entries are skipped, so the array can be shorter than
		/// the input.
		/// </summary>
		private static IAdmReportPredefinedObject[] ToRawPredefinedObjects(
			IReadOnlyList<PredefinedDirectoryObjectDto> dto, IAdmReportScope scope)
		{
			var rawBaseObjects = new List<IAdmReportPredefinedObject>(dto.Count);
			foreach (PredefinedDirectoryObjectDto baseObject in dto)
			{
				if (baseObject == null)
					continue;

				IAdmReportPredefinedObject rawBaseObject = scope.CreateBaseObject();
				AdsiConvert.FromDtoPredefinedObject(baseObject, rawBaseObject);
				rawBaseObjects.Add(rawBaseObject);
			}
			return rawBaseObjects.ToArray();
		}
	}
}
