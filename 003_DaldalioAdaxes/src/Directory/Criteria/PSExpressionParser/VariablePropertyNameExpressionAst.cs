/*
 * Left-side node for a property name taken from a variable, such as $v or $v.A.B. It keeps the
 * variable name and the dotted chain, which the criteria parser resolves and converts to a string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Language;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    /// <summary>
    /// Represents left part of the OperatorValueExpression
    /// </summary>
    internal class VariablePropertyNameExpressionAst : PropertyNameExpressionAst
    {
        public VariablePropertyNameExpressionAst(IScriptExtent extent, string variableName, IList<string> propertyNames)
                : base(extent)
            {
                VariableName = variableName;
                // A null list becomes an empty array, so readers can loop over PropertyNames
                // without a null check.
                PropertyNames = propertyNames == null ? System.Array.Empty<string>() : propertyNames.ToArray();
            }

        public string VariableName { get; }

        public string[] PropertyNames { get; }
    }
}
