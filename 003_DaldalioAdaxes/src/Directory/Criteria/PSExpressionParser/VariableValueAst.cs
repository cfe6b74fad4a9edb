using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Language;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    /// <summary>
    /// Represents accessing the powershell variable as a value
    /// </summary>
    internal class VariableValueAst : ValueAst
    {
        /// <summary>
        /// Property names are copied to an array, and null becomes an empty array. They are applied
        /// in order to the variable's value during resolution.
        /// </summary>
        public VariableValueAst(IScriptExtent extent, string variableName, IList<string> propertyNames)
            : base(extent)
        {
            VariableName = variableName;
            PropertyNames = propertyNames == null ? System.Array.Empty<string>() : propertyNames.ToArray();
        }

        /// <summary>
        /// Name of the PS Varaible
        /// </summary>
        public string VariableName { get; }

        public string[] PropertyNames { get; }
    }
}
