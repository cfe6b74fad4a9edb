/*
 * Holds the inputs for one report run: a scope, parameter values, a set of column names and two
 * flags, with null collections normalized at construction. Newtonsoft.Json builds instances
 * through the marked constructor.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
    public class ReportArguments
    {
        private ReportScope scope;

        private ParameterBaseValue[] parameters;
        /// <summary>
        /// Compares names ignoring case, so "Name" and "name" passed together become a single
        /// entry.
        /// </summary>
        private HashSet<string> columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        
        private bool preloadDataForChart;
        
        private bool valueRefsAllowed;

        [JsonConstructorAttribute]
        public ReportArguments(ReportScope scope, ParameterBaseValue[] parameters, string[] columns, bool preloadDataForChart, bool valueRefsAllowed)
        {
            this.scope = scope;
            // A null array becomes an empty one, so Parameters is never null.
            this.parameters = parameters ?? Array.Empty<ParameterBaseValue>();

            if (columns != null)
            {
                this.columns.UnionWith(columns);
            }

            this.preloadDataForChart = preloadDataForChart;

            this.valueRefsAllowed = valueRefsAllowed;
        }

        public ReportScope Scope => scope;

        public IReadOnlyList<ParameterBaseValue> Parameters => parameters;

        /// <summary>
        /// Returns the stored set itself, so additions or removals by a caller change this object's
        /// columns.
        /// </summary>
        public HashSet<string> Columns => columns;

        public bool PreloadDataForChart => preloadDataForChart;

        public bool ValueRefsAllowed => valueRefsAllowed;
    }
}
