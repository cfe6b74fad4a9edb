/*
 * Holds the user's choices for one report run: the scope, the parameter values, the requested
 * columns and two flags. Those flags control whether chart data is preloaded and whether value
 * references are allowed. Newtonsoft.Json builds instances through the marked constructor.
 */
using Daldalio.Adaxes.Web.Common.Parameters;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public class ReportArguments
    {
        private ReportScope scope;
        private ParameterBaseValue[] parameters;
        /// <summary>
        /// Column names are compared without regard to case, so names that differ only in case
        /// collapse into one entry.
        /// </summary>
        private HashSet<string> columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private bool preloadDataForChart;
        private bool valueRefsAllowed;

        /// <summary>
        /// Newtonsoft.Json matches JSON properties to these constructor parameters by name when it
        /// deserializes.
        /// </summary>
        [JsonConstructor]
        public ReportArguments(ReportScope scope, ParameterBaseValue[] parameters, string[] columns, bool preloadDataForChart, bool valueRefsAllowed)
        {
            this.scope = scope;
            // Null parameters become an empty array, so Parameters is never null.
            this.parameters = parameters ?? new ParameterBaseValue[0];
            if (columns != null)
                this.columns.UnionWith(columns);
            this.preloadDataForChart = preloadDataForChart;
            this.valueRefsAllowed = valueRefsAllowed;
        }

        #region Properties

        public ReportScope Scope
        {
            get { return scope; }
        }

        public IReadOnlyList<ParameterBaseValue> Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// Returns the live set, so callers can add or remove columns after construction.
        /// </summary>
        public HashSet<string> Columns
        {
            get { return columns; }
        }

        public bool PreloadDataForChart
        {
            get { return preloadDataForChart; }
        }

        public bool ValueRefsAllowed
        {
            get { return valueRefsAllowed; }
        }

        #endregion
    }
}
