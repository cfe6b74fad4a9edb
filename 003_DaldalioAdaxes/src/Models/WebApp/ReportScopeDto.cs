/*
 * Converts a COM report scope into a serializable record for the web app and restores it from
 * JSON. Create reads each scope property, turns directory references into DTOs using the given
 * value-reference flag, and filters both predefined object lists through FromRawPredefinedObjects.
 * It passes everything to the JSON constructor, which replaces null object arrays with empty ones.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp
{
	public class ReportScopeDto
	{
		[JsonConstructor]
		public ReportScopeDto(
			string id, 
			ADM_REPORTSCOPETYPE_ENUM type,
			string title,
			string listItemText,
			DirectoryObjectReferenceDto specificBaseObject,
			bool useSpecificBaseObject,
			PredefinedDirectoryObjectDto[] predefinedBaseObjects,
			bool allowSelectingBaseObject,
			SelectObjectParametersDto parametersForBaseObjectSelection,
			ReportScopeIncludeOptionsDto includeOptions,
			bool useByDefault,
			PredefinedDirectoryObjectDto[] baseObjects)
		{
			Id = id;
			Type = type;
			Title = title;
			ListItemText = listItemText;
			SpecificBaseObject = specificBaseObject;
			UseSpecificBaseObject = useSpecificBaseObject;
			PredefinedBaseObjects = predefinedBaseObjects ?? Array.Empty<PredefinedDirectoryObjectDto>();
			AllowSelectingBaseObject = allowSelectingBaseObject;
			ParametersForBaseObjectSelection = parametersForBaseObjectSelection;
			IncludeOptions = includeOptions;
			UseByDefault = useByDefault;
			BaseObjects = baseObjects ?? Array.Empty<PredefinedDirectoryObjectDto>();
		}

		public string Id { get; }

		public ADM_REPORTSCOPETYPE_ENUM Type { get; }

		public string Title { get; }

		public string ListItemText { get; }
		
		public DirectoryObjectReferenceDto SpecificBaseObject { get; }
		
		public bool UseSpecificBaseObject { get; }
		
		public PredefinedDirectoryObjectDto[] PredefinedBaseObjects { get; }
		
		public bool AllowSelectingBaseObject { get; }
		
		public SelectObjectParametersDto ParametersForBaseObjectSelection { get; }
		
		public ReportScopeIncludeOptionsDto IncludeOptions { get; }

		public bool UseByDefault { get; }
		
		public PredefinedDirectoryObjectDto[] BaseObjects { get; }

		/// <summary>
		/// Neither the constructor nor Create sets Warnings, so it stays null until a caller
		/// assigns it.
		/// </summary>
		public string[] Warnings { get; set; }

		public static ReportScopeDto Create(IAdmReportScope scope, bool valRefsAllowed, IAdmServiceContext context)
		{
			if (scope == null)
			{
				throw new ArgumentNullException(nameof(scope));
			}
			Guid scopeGuid;
			// A GUID-shaped ID is rewritten in the "D" form (lowercase, hyphenated, no braces), so
			// braced or uppercase spellings of the same GUID become identical text; any other ID
			// is kept as is.
			string scopeGuidStr = Guid.TryParse(scope.ID, out scopeGuid)
				? scopeGuid.ToString("D", CultureInfo.InvariantCulture)
				: scope.ID;
			var specificBaseObject = scope.SpecificBaseObject;
			DirectoryObjectReferenceDto specificBaseObjDto = null;
			if (specificBaseObject != null)
			{
				// Unlike PredefinedDirectoryObjectDto.Create, a null result here is not treated as
				// a failure: the scope is still built, just with no specific base object.
				specificBaseObjDto = specificBaseObject.ToDto(valRefsAllowed);
			}
			var baseObjects = FromRawPredefinedObjects(scope.PredefinedBaseObjects, valRefsAllowed, context);
			SelectObjectParametersDto selectObjParamsDto = null;
			var selectObjParams = scope.ParametersForBaseObjectSelection;
			if (selectObjParams != null)
			{
				selectObjParamsDto = SelectObjectParametersDto.Create(selectObjParams, valRefsAllowed, context);
			}
			// IncludeAllDescendants is true only for a subtree search scope; a one-level or base
			// scope both map to false.
			var includeOpts = new ReportScopeIncludeOptionsDto(
				scope.IncludeOptions.Scope == ADS_SCOPEENUM.ADS_SCOPE_SUBTREE,
				scope.IncludeOptions.AllowChangeScope,
				scope.IncludeOptions.ScopeTitle
			);
			var scopes = FromRawPredefinedObjects(scope.BaseObjects, valRefsAllowed, context);
			return new ReportScopeDto(
				scopeGuidStr,
				scope.Type,
				scope.Title,
				scope.ListItemText,
				specificBaseObjDto,
				scope.UseSpecificBaseObject,
				baseObjects,
				scope.AllowSelectingBaseObject,
				selectObjParamsDto,
				includeOpts,
				scope.UseByDefault,
				scopes
			);
		}

		/// <summary>
		/// Returns an empty array for null input, skips null entries, and drops entries whose
		/// reference could not be converted, keeping the rest in order; three inputs with one null
		/// and one failed conversion yield a one-element array.
		/// </summary>
		private static PredefinedDirectoryObjectDto[] FromRawPredefinedObjects(IAdmReportPredefinedObject[] admObjects, bool valueRefsAllowed, IAdmServiceContext context)
		{
			if (admObjects == null)
			{
				return Array.Empty<PredefinedDirectoryObjectDto>();
			}
			var dtos = new List<PredefinedDirectoryObjectDto>(admObjects.Length);
			foreach (IAdmReportPredefinedObject admObject in admObjects)
			{
				if (admObject != null)
				{
					var dto = PredefinedDirectoryObjectDto.Create(admObject, valueRefsAllowed, context);
					if (dto != null)
					{
						dtos.Add(dto);
					}
				}
			}
			return dtos.ToArray();
		}
	}
}
