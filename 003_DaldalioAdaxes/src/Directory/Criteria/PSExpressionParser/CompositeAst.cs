/*
 * Represents a node that joins several child expressions under one logical operator token. The
 * children are kept as an array owned by the node.
 */
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    internal class CompositeAst : ExpressionAst
    {
        private readonly ExpressionAst[] children;
        private readonly TokenKind logicalOperator;

        public CompositeAst(System.Management.Automation.Language.IScriptExtent extent,
            ICollection<ExpressionAst> children, TokenKind logicalOperator) : base(extent)
        {
            // Copies the collection, so later changes to the caller's collection do not change
            // this node.
            this.children = children.ToArray();
            this.logicalOperator = logicalOperator;
        }

        public ExpressionAst[] Children => this.children;

        public TokenKind LogicalOperator => this.logicalOperator;
    }
}
