/*
 * Holds one comparison such as name -eq 'x': the property-name node on the left, the operator text
 * from the compare token, and the value node on the right. All three are set once in the
 * constructor, and the criteria item parser reads them to build a criteria item.
 */
using System.Management.Automation.Language;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    internal class PropertyOperatorValueAst : ExpressionAst
    {
        private readonly PropertyNameExpressionAst left;
        private readonly string compareOperator;
        private readonly ValueAst right;

        public PropertyOperatorValueAst(IScriptExtent extent, PropertyNameExpressionAst left, string compareOperator, ValueAst right) : base(extent)
        {
            this.left = left;
            this.compareOperator = compareOperator;
            this.right = right;
        }

        public PropertyNameExpressionAst Left
        {
            get
            { return left; }
        }
        public string CompareOperator
        {
            get
            { return compareOperator; }
        }
        public ValueAst Right
        {
            get
            { return right; }
        }
    }
}
