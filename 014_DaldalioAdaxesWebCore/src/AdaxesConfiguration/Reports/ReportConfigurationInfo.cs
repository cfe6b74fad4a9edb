using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	/// <summary>
	/// Represents information about a report.
	/// </summary>
	public class ReportConfigurationInfo
	{
		private readonly ReportScopeDto[] scopes;
		private readonly ParameterInfoDtoBase[] parameters;
		private readonly ReportColumns columns;
		private readonly ReportChartInfo chart;
		private readonly ReportInfoDto[] relatedReports;
		private readonly bool generateOnOpen;

		/// <summary>
		/// Initializes a new instance of the ReportConfigurationInfo class.
		/// </summary>
		/// <param name="scopes">Scopes.</param>
		/// <param name="parameters">Parameters.</param>
		/// <param name="columns">Columns.</param>
		/// <param name="chart">Chart information.</param>
		/// <param name="relatedReports">Related reports.</param>
		/// <param name="generateOnOpen">Indicates whether the report should be generated upon opening.</param>
		public ReportConfigurationInfo(
			ReportScopeDto[] scopes,
			ParameterInfoDtoBase[] parameters,
			ReportColumns columns,
			ReportChartInfo chart,
			ReportInfoDto[] relatedReports,
			bool generateOnOpen)
		{
			// Scopes, parameters, columns and related reports are required, though the arrays may
			// be empty. Chart is the only argument that may be null.
			if (scopes == null)
			{
				throw new ArgumentNullException(nameof(scopes));
			}

			if (parameters == null)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			if (columns == null)
			{
				throw new ArgumentNullException(nameof(columns));
			}

			if (relatedReports == null)
			{
				throw new ArgumentNullException(nameof(relatedReports));
			}

			// The arrays are stored as passed and exposed through IReadOnlyList. A caller that
			// keeps an array can still change its elements, and the change shows through the
			// properties.
			this.scopes = scopes;
			this.parameters = parameters;
			this.columns = columns;
			this.chart = chart;
			this.relatedReports = relatedReports;
			this.generateOnOpen = generateOnOpen;
		}

		/// <summary>
		/// Gets scopes.
		/// </summary>
		public IReadOnlyList<ReportScopeDto> Scopes => scopes;

		/// <summary>
		/// Gets information about parameters.
		/// </summary>
		public IReadOnlyList<ParameterInfoDtoBase> Parameters => parameters;

		/// <summary>
		/// Gets information about columns.
		/// </summary>
		public ReportColumns Columns => columns;

		/// <summary>
		/// Gets information about the chart.
		/// </summary>
		public ReportChartInfo Chart => chart;

		/// <summary>
		/// Gets information about related reports.
		/// </summary>
		public IReadOnlyList<ReportInfoDto> RelatedReports => relatedReports;

		/// <summary>
		/// Gets a value that indicates whether the report should be generated upon opening.
		/// </summary>
		public bool GenerateOnOpen => generateOnOpen;
	}
}
