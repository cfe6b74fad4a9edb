/*
 * Recursive-descent parser for the filter language: comparisons of a property name or variable
 * against a number, string or variable, joined by And/Or tokens and grouped with parentheses.
 * Tokens come from Tokenizer one at a time, with a single pushback slot (ungotToken) that lets a
 * rule look one token ahead and hand it back. ExpressionRule collects operands and operators in
 * flat lists and builds CompositeAst groups left to right. PropertyOperatorValueRule, ValueAstRule
 * and CreateAstWithVariable build the leaves. Each syntax error is raised through ParseErrorHelper
 * with a column number.
 */
using Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization;
using System;
using System.Collections.Generic;
using IScriptExtent = System.Management.Automation.Language.IScriptExtent;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    internal class PowerShellExpressionParser
    {
        /// <summary>
        /// The tokenizer and pushback slot change during a parse, so an instance must not serve two
        /// parses at once. ParseExpression resets both, so the instance can be reused afterwards.
        /// </summary>
        private readonly Tokenizer tokenizer;
        private Token ungotToken;

        public PowerShellExpressionParser()
        {
            tokenizer = new Tokenizer();
        }

        public ExpressionAst ParseExpression(string input)
        {
            // Clears any token left in the slot by an earlier parse that threw.
            ungotToken = null;
            tokenizer.Initialize(input);
            ExpressionAst result = ExpressionRule();
            // After the top-level expression, any token other than end of input, such as a stray
            // ")", is an error at that token's column.
            Token token = NextToken();
            if (token.Kind != TokenKind.EndOfInput)
                throw ParseErrorHelper.Create(token.Extent.StartColumnNumber);
            return result;
        }

        private Token NextToken()
        {
            // Returns the pushed-back token first and empties the slot. The slot holds only one
            // token, so each UngetToken must be followed by a NextToken before the next
            // UngetToken.
            Token token = ungotToken;
            if (token == null)
                token = tokenizer.NextToken();
            ungotToken = null;
            return token;
        }

        private void UngetToken(Token token)
        {
            ungotToken = token;
        }

        /// <summary>
        /// Joins two extents into one that runs from the start of first to the end of last. An
        /// empty extent on either side yields the other one unchanged; non-empty extents must be
        /// InternalScriptExtent.
        /// </summary>
        static IScriptExtent ExtentOf(IScriptExtent first, IScriptExtent last)
        {
            if (first is EmptyScriptExtent)
                return last;
            if (last is EmptyScriptExtent)
                return first;
            InternalScriptExtent s1 = (InternalScriptExtent)first;
            InternalScriptExtent s2 = (InternalScriptExtent)last;
            return new InternalScriptExtent(s1.PositionHelper, s1.StartOffset, s2.EndOffset);
        }

        static IScriptExtent ExtentOf(Token first, Token last)
        {
            return ExtentOf(first.Extent, last.Extent);
        }

        static IScriptExtent ExtentOf(Ast first, Ast last)
        {
            return ExtentOf(first.Extent, last.Extent);
        }

        /// <summary>
        /// Reads operands and And/Or tokens in turn. latestOperand is null right after an operator,
        /// so two operands in a row, a leading operator or a dangling operator is an error. A ")"
        /// is handed back for ParenthesizedExpressionRule to consume.
        /// </summary>
        private ExpressionAst ExpressionRule()
        {
            List<ExpressionAst> operands = new List<ExpressionAst>();
            List<TokenKind> operators = new List<TokenKind>();
            ExpressionAst latestOperand = null;
            while (true)
            {
                Token token = NextToken();
                bool breakLoop = false;
                switch (token.Kind)
                {
                    case TokenKind.Variable:
                    case TokenKind.Identifier:
                        if (latestOperand != null)
                            throw ParseErrorHelper.Create(token.Extent.StartColumnNumber);
                        latestOperand = PropertyOperatorValueRule(token);
                        operands.Add(latestOperand);
                        break;

                    case TokenKind.LParen:
                        if (latestOperand != null)
                            throw ParseErrorHelper.Create(token.Extent.StartColumnNumber);
                        latestOperand = ParenthesizedExpressionRule(token);
                        operands.Add(latestOperand);
                        break;

                    case TokenKind.RParen:
                        if (latestOperand == null)
                            throw ParseErrorHelper.Create(token.Extent.StartColumnNumber);
                        breakLoop = true;
                        UngetToken(token);
                        break;

                    case TokenKind.And:
                    case TokenKind.Or:
                        if (latestOperand == null)
                            throw ParseErrorHelper.Create(token.Extent.StartColumnNumber);
                        latestOperand = null;
                        operators.Add(token.Kind);
                        break;

                    case TokenKind.EndOfInput:
                        if (latestOperand == null)
                            throw ParseErrorHelper.Create(token.Extent.StartColumnNumber - 1);
                        breakLoop = true;
                        break;

                    default:
                        throw ParseErrorHelper.Create(token.Extent.StartColumnNumber);
                }
                if (breakLoop)
                    break;
            }
            // if we have parsed only single operand (PropertyOperatorValueAst or ParenthesizedExpressionAst)
            // don't create unecessary CompositeAst with single Child
            //
            if (operands.Count == 1)
            {
                // A lone operand, including a parenthesized group, is returned as is.
                return operands[0];
            }

            // Operators have no precedence. Runs of the same operator form one group, and a change
            // of operator wraps the group so far as the first child of the next group. For a -or b
            // -and c the operators are [Or, And]: at i = 1, b is added and And differs, so Or(a,
            // b) replaces the list; c is added at the end, giving And(Or(a, b), c).
            List<ExpressionAst> operandsOfOperator = new List<ExpressionAst>();
            operandsOfOperator.Add(operands[0]);
            TokenKind operatorOfOperator = operators[0];
            for (int i = 1; i < operators.Count; i++)
            {
                operandsOfOperator.Add(operands[i]);
                if (operators[i] != operatorOfOperator)
                {
                    CompositeAst andedAst = new CompositeAst(
                        ExtentOf(operandsOfOperator[0], operandsOfOperator[operandsOfOperator.Count - 1]),
                        operandsOfOperator,
                        operatorOfOperator);
                    operandsOfOperator.Clear();
                    operandsOfOperator.Add(andedAst);
                    operatorOfOperator = operators[i];
                }
            }
            // The last operand closes the final group; a -and b -and c -or d gives Or(And(a, b,
            // c), d).
            operandsOfOperator.Add(operands[operands.Count - 1]);

            // we make an extent of the "first" and "last" operands
            return new CompositeAst(
                ExtentOf(operandsOfOperator[0], operandsOfOperator[operandsOfOperator.Count - 1]),
                operandsOfOperator,
                operatorOfOperator);
        }

        /// <summary>
        /// Builds one comparison. An identifier becomes a constant name, and a variable keeps its
        /// dotted property chain. A Compare token and then a value are required after it.
        /// </summary>
        private PropertyOperatorValueAst PropertyOperatorValueRule(Token propertyNameToken)
        {
            PropertyNameExpressionAst left;
            if (propertyNameToken.Kind == TokenKind.Identifier)
            {
                left = new ConstantPropertyNameExpressionAst(propertyNameToken);
            }
            else if (propertyNameToken.Kind == TokenKind.Variable)
            {
                left = CreateAstWithVariable((VariableToken)propertyNameToken,
                    (extent, variableName, propertyNames) => new VariablePropertyNameExpressionAst(extent, variableName, propertyNames));
            }
            else
            {
                throw ParseErrorHelper.Create(propertyNameToken.Extent.StartColumnNumber);
            }

            Token token = NextToken();
            if (token.Kind != TokenKind.Compare)
            {
                if (token.Kind == TokenKind.EndOfInput)
                    throw ParseErrorHelper.Create(token.Extent.StartColumnNumber - 1);
                throw ParseErrorHelper.Create(token.Extent.StartColumnNumber);
            }

            ValueAst right = ValueAstRule();
            // The operator is stored as the token's OperatorName text, and the extent runs from
            // the property name to the value.
            return new PropertyOperatorValueAst(ExtentOf(left, right), left, ((CompareOperatorToken)token).OperatorName, right);
        }

        /// <summary>
        /// The right side accepts only a variable (with an optional .Property chain), a number or a
        /// string literal.
        /// </summary>
        private ValueAst ValueAstRule()
        {
            ValueAst rightValueAst;
            Token token = NextToken();
            switch (token.Kind)
            {
                case TokenKind.Variable:
                    rightValueAst = CreateAstWithVariable((VariableToken)token,
                        (extent, variableName, propertyNames) => new VariableValueAst(extent, variableName, propertyNames));
                    break;

                case TokenKind.Number:
                    // create NumberAst
                    rightValueAst = new ConstantExpressionAst((NumberToken)token);
                    break;
                case TokenKind.StringLiteral:
                    // create StringConstantAst
                    rightValueAst = new StringConstantExpressionAst((StringToken)token);
                    break;
                case TokenKind.EndOfInput:
                    throw ParseErrorHelper.Create(token.Extent.StartColumnNumber - 1);
                default:
                    throw ParseErrorHelper.Create(token.Extent.StartColumnNumber);
            }

            return rightValueAst;
        }

        /// <summary>
        /// Consumes ".Identifier" pairs after a variable; for $u.Manager.Name the names are Manager
        /// and Name. A dot not followed by an identifier is an error, and the first token that is
        /// not a dot is pushed back for the caller.
        /// </summary>
        private T CreateAstWithVariable<T>(VariableToken token, Func<IScriptExtent, string, IList<string>, T> factory)
            where T : Ast
        {
            var propertyNames = new List<string>();

            Token nextToken;
            Token lastToken = null;
            while ((nextToken = NextToken()).Kind == TokenKind.Dot)
            {
                nextToken = NextToken();
                if (nextToken.Kind != TokenKind.Identifier)
                {
                    throw ParseErrorHelper.Create(nextToken.Extent.StartColumnNumber);
                }
                lastToken = nextToken;
                propertyNames.Add(lastToken.Text);
            }

            // With no chain the extent is the variable token's own, because an empty last extent
            // yields the first one.
            var extentOfPropertyNames = ExtentOf(token.Extent, lastToken != null ? lastToken.Extent : EmptyScriptExtent.Instance);

            // unget last token
            UngetToken(nextToken);

            return factory(extentOfPropertyNames, token.Name, propertyNames);
        }

        private ExpressionAst ParenthesizedExpressionRule(Token lParenToken)
        {
            ExpressionAst expressionAst = ExpressionRule();
            Token token = NextToken();
            if (token.Kind != TokenKind.RParen)
            {
                if (token.Kind == TokenKind.EndOfInput)
                    throw ParseErrorHelper.Create(token.Extent.StartColumnNumber - 1);
                throw ParseErrorHelper.Create(token.Extent.StartColumnNumber);
            }
            // No separate node is made for parentheses. The inner node is returned with its extent
            // widened to cover both parentheses, so "(a)" stays a PropertyOperatorValueAst.
            expressionAst.Extent = ExtentOf(lParenToken, token);
            return expressionAst;
        }
    };
}
