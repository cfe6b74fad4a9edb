using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Language;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    /// <summary>
    /// Provides representation of powershell variable
    /// that doesn't depend on a particular powershell session
    /// </summary>
    [System.CLSCompliant(false)]
    public class VariableValueResolver : IVariableValueResolver
    {
        readonly Func<string, object> resolveFunc;
        /// <summary>
        /// Checked before the resolver function and matched ignoring case, so $null, $TRUE and
        /// $False resolve to these values even if a session variable has the same name.
        /// </summary>
        private static readonly Dictionary<string, object> wellKnownVarValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "null",  null },
            { "true",  true },
            { "false", false },
        };


        /// <summary>
        /// Initializes a new instance of the <see cref="VariableValueResolver"/> class.
        /// </summary>
        public VariableValueResolver()
        {
        }

        /// <summary>
        /// A null session state leaves resolveFunc unset, so only the well-known names resolve, as
        /// with the parameterless constructor.
        /// </summary>
        public VariableValueResolver(System.Management.Automation.SessionState sessionState)
        {
            if (sessionState != null)
            {
                this.resolveFunc = (varName) => sessionState.PSVariable.GetValue(varName);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableValueResolver"/> class.
        /// </summary>
        /// <param name="resolveFunc">resolve func</param>
        public VariableValueResolver(Func<string, object> resolveFunc)
        {
            this.resolveFunc = resolveFunc;
        }


        /// <override />
        public object GetValue(string variableName)
        {
            // check if it is a well-known value
            if (wellKnownVarValues.TryGetValue(variableName, out object varValue))
            {
                return varValue;
            }

            if (resolveFunc != null)
            {
                return resolveFunc(variableName);
            }

            // An unknown variable resolves to null. In an eq or ne comparison it then turns into
            // an empty-property criterion.
            return null;
        }
    }
}
