using Daldalio.Adaxes.Directory.Criteria.PSExpressionParser;

namespace Daldalio.Adaxes.Directory.Criteria
{
    /// <summary>
    /// Parser for criteria items. 
    /// </summary>
    public abstract class CriteriaItemParser : ICriteriaItemParser
    {
        /// <summary>
        /// Created once when the type is initialized and shared by every caller, so the parser must
        /// not keep per-call state.
        /// </summary>
        private static readonly CriteriaItemParser defaultParser = new PSExpressionLanguageCriteriaItemParser(new VariableValueResolver());

        /// <summary>
        /// Gets default criteria item parser implementation. Uses PowerShell expression language to parse expression strings.
        /// </summary>
        public static CriteriaItemParser DefaultParser => defaultParser;

        /// <inheritdoc />
        public abstract CriteriaItem Parse(string str);
    }
}
