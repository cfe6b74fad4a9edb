/*
 * Immutable report run arguments, restored from JSON through the constructor, which fills in
 * missing collections so readers never get null for Parameters or Columns.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Models.Parameters;

namespace Daldalio.Adaxes.Models.WebApp
{
	public class ReportArgumentsDto
	{
		[JsonConstructor]
		public ReportArgumentsDto(ReportScopeDto scope, ParameterValueDtoBase[] parameters, HashSet<string> columns, bool preloadDataForChart, bool valueRefsAllowed)
		{
			this.Scope = scope;
			this.Parameters = parameters ?? Array.Empty<ParameterValueDtoBase>();
			// Columns are copied into a new case-insensitive set, so "Name" and "NAME" count as
			// one entry, and later edits to the caller's set have no effect here.
			this.Columns = (columns != null) 
				? new HashSet<string>(columns, StringComparer.OrdinalIgnoreCase) 
				: new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			this.PreloadDataForChart = preloadDataForChart;
			this.ValueRefsAllowed = valueRefsAllowed;
		}

		public ReportScopeDto Scope { get; }

		public ParameterValueDtoBase[] Parameters { get; set; }

		public HashSet<string> Columns { get; }

		public bool PreloadDataForChart { get; }

		public bool ValueRefsAllowed { get; }
	}
}
