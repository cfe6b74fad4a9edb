/*
 * Turns a PowerShell-style filter string into a criteria item tree: Parse runs
 * PowerShellExpressionParser to get an AST, then ConvertToItem walks it. A single comparison
 * becomes a SimpleCriteriaItem. An and/or group whose children all compare the same property with
 * the same mergeable operator is folded into one SimpleCriteriaItem with several values; any other
 * group becomes a CompoundCriteriaItem built recursively. Variables on either side of a comparison
 * are looked up through the injected IVariableValueResolver, unwrapped from PSObject and followed
 * through any dotted property chain by reflection. Property names may be remapped to an
 * adm-SearchAttr virtual property, or kept as written when they carry a leading underscore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using System.Reflection;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    /// <summary>
    /// Represents Criteria Item Parser based on 
    /// Windows PowerShell Expression Language
    /// </summary>
    public class PSExpressionLanguageCriteriaItemParser : CriteriaItemParser
    {
        /// <summary>
        /// ExtractPropertyName strips this leading marker and returns the rest unchanged, skipping
        /// the adm-SearchAttr lookup; for example "_name" yields "name".
        /// </summary>
        private const string forceOriginalPropertyPrefix = "_";
        /// <summary>
        /// Membership operators are compared without case. ConvertToSimpleItem expands them into eq
        /// or ne over each element of the right-hand collection.
        /// </summary>
        private const string inOperator = "in";
        private const string notInOperator = "notin";

        /// <summary>
        /// Supplies values for variables on both sides of a comparison. It is called during each
        /// conversion, not at construction.
        /// </summary>
        private readonly IVariableValueResolver variableValueResolver;
        

        public PSExpressionLanguageCriteriaItemParser(IVariableValueResolver variableValueResolver)
        {
            this.variableValueResolver = variableValueResolver;
        }


        /// <summary>
        /// Parses criteria string into the criteria item
        /// </summary>
        /// <param name="str">The string which represents criteria</param>
        /// <returns>The resultant criteria item</returns>
        public override CriteriaItem Parse(string str)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(str, "str");

            // A new parser is created on each call because the parser keeps a pushed-back token
            // between its rule calls.
            PowerShellExpressionParser parser = new PowerShellExpressionParser();
                
            // Malformed input throws through ParseErrorHelper. Otherwise the result is a
            // PropertyOperatorValueAst or a CompositeAst, because parentheses only widen the
            // extent of the inner node.
            ExpressionAst ast = parser.ParseExpression(str);

            // This can return null when a group ends up with no convertible children.
            return ConvertToItem(ast);
        }

        /// <override />
        public void SetTo(Criteria criteria)
        {
            // The argument is checked first, so a missing criteria fails with
            // ArgumentNullException before SetParser is reached.
            if (criteria == null)
            {
                throw new System.ArgumentNullException("criteria");
            }

            criteria.SetParser(this);
        }

        private CriteriaItem ConvertToItem(ExpressionAst ast)
        {
            if (ast is PropertyOperatorValueAst propertyOperatorValueAst)
            {
                // ActiveDirectorySchemaProperty <operator> [value1, .., value N]
                return ConvertToSimpleItem(propertyOperatorValueAst);
            }
            else
            {
                // Any other node is treated as a CompositeAst, which is what
                // PowerShellExpressionParser produces for groups.
                CompositeAst compositeAst = (CompositeAst)ast;

                // case with the composite AST that has zero children
                if (compositeAst.Children.Length == 0)
                    return null;

                {
                    SimpleCriteriaItem resultItem;
                    // Merging is tried first. For example, "cn -eq 'a' -or cn -eq 'b'" becomes one
                    // item with values a and b joined by Or, instead of a compound of two items.
                    if (TryConvertToSimpleItem(compositeAst, out resultItem))
                        return resultItem;
                }

                // heterogeneous mix of operators
                return ConvertToComplexItem(compositeAst);
            }
        }

        /// <summary>
        /// Builds an and/or compound by converting each child recursively; a child may itself merge
        /// or nest further. Null children (empty groups) are dropped, and if none remain the whole
        /// compound becomes null so the caller can drop it as well.
        /// </summary>
        private CompoundCriteriaItem ConvertToComplexItem(CompositeAst compositeAst)
        {
            CompoundCriteriaItem item = new CompoundCriteriaItem();
            // Every token kind other than And maps to Or.
            item.LogicalOperator = GetLogicalOperator(compositeAst.LogicalOperator);

            foreach (ExpressionAst childAst in compositeAst.Children)
            {
                CriteriaItem child = ConvertToItem(childAst);
                if (child != null)
                    item.Items.Add(child);
            }

            // edge case where there are NO child expressions
            // replace with null instead
            if (item.Items.Count == 0)
                return null;

            return item;
        }

        /// <summary>
        /// Maps one comparison. The operator text is kept as written, except for in/notin and for
        /// eq/ne against a null value, which are rewritten into other criteria operators.
        /// </summary>
        private SimpleCriteriaItem ConvertToSimpleItem(PropertyOperatorValueAst ast)
        {
            SimpleCriteriaItem item = new SimpleCriteriaItem();

            item.Property = ExtractPropertyName(ast.Left);

            object value = GetValue(ast.Right);


            if (StringComparer.OrdinalIgnoreCase.Equals(ast.CompareOperator, inOperator))
            {
                // in becomes eq with Or across the values. For "dept -in $d", where $d holds A and
                // B, the item matches dept eq A or dept eq B. A scalar or string right side gives
                // a single value.
                item.Operator = "eq";
                item.ValueLogicalOperator = LogicalOperator.Or;

                foreach (var collectionValue in EnumerateCollectionValues(value))
                {
                    item.Values.Add(collectionValue);
                }

            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(ast.CompareOperator, notInOperator))
            {
                // notin is the inverse: ne with And, so the property must differ from every listed
                // value.
                item.Operator = "ne";
                item.ValueLogicalOperator = LogicalOperator.And;

                foreach (var collectionValue in EnumerateCollectionValues(value))
                {
                    item.Values.Add(collectionValue);
                }
            }

            // (eq|ne) $null operators have special meaning - they convert to empty|non-empty criteria operator
            else if (StringComparer.OrdinalIgnoreCase.Equals(ast.CompareOperator, "eq") && value == null)
            {
                // eq against null means the property must be empty, so it is stored as the empty
                // operator with value true; ne against null gives value false. The null usually
                // comes from a variable such as $null, which VariableValueResolver maps to null.
                item.Operator = "empty";
                item.Values.Add(true);
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(ast.CompareOperator, "ne") && value == null)
            {
                item.Operator = "empty";
                item.Values.Add(false);
            }
            else
            {
                // Any other operator passes through with its original casing and a single value.
                // That value may still be null for operators other than eq and ne.
                item.Operator = ast.CompareOperator;
                item.Values.Add(value);
            }

            return item;
        }

        /// <summary>
        /// Flattens the right side of in/notin into separate values. A PSObject wrapper is removed
        /// from the value and from each element, so the criteria receives the underlying objects.
        /// </summary>
        static IEnumerable<object> EnumerateCollectionValues(object value)
        {
            var pso = value as PSObject;
            if (pso != null)
            {
                value = pso.BaseObject;
            }

            // special case: string is treated as IEnumerable in the language
            if (value is string || !(value is IEnumerable enuRes))
            {
                yield return value;
                yield break;
            }

            foreach (var item in enuRes)
            {
                var itemPso = item as PSObject;
                if (itemPso != null)
                {
                    yield return itemPso.BaseObject;
                }
                else
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Attempts to convert ast to SimpleCriteriaItem.
        /// </summary>
        /// <returns>Returns true if and only if conversion was succesfull.
        /// false means the composite node cannot be merged into a single item
        /// </returns>
        private bool TryConvertToSimpleItem(CompositeAst ast, out SimpleCriteriaItem resultItem)
        {

            // resultItem is filled only after every child passes the checks, so a false result
            // leaves it null.
            resultItem = null;
            string uniformProperty = null;
            string uniformOperator = null;

            List<object> tmpValues = new List<object>(ast.Children.Length);

            foreach (ExpressionAst childAst in ast.Children)
            {
                // A nested group blocks the merge of its parent, even if that group would merge on
                // its own.
                PropertyOperatorValueAst operatorAst = childAst as PropertyOperatorValueAst;
                
                // those nodes can only be converted together in a simple item if all are 
                // PropertyOperatorValueAst
                if (operatorAst == null)
                {
                    return false;
                }

                // Names are resolved before comparison, so a variable and a constant that yield
                // the same name (compared without case) can merge.
                string property = ExtractPropertyName(operatorAst.Left);

                // check that property expression value is the same for all PropertyOperatorValueAst
                if (uniformProperty == null)
                {
                    uniformProperty = property;
                }
                else if (!StringComparer.OrdinalIgnoreCase.Equals(uniformProperty, property))
                {
                    return false;
                }

                // check that compare operator value is the same for all PropertyOperatorValueAst
                if (uniformOperator == null)
                {
                    // check that the operator can be merged
                    if (notMergeableOperators.Contains(operatorAst.CompareOperator))
                    {
                        return false;
                    }

                    // Only the first child's operator is checked against notMergeableOperators.
                    // Later children must match it apart from case, so they cannot bring in an
                    // unmergeable operator either.
                    uniformOperator = operatorAst.CompareOperator;
                }
                else if (!StringComparer.OrdinalIgnoreCase.Equals(uniformOperator, operatorAst.CompareOperator))
                {
                    return false;
                }

                var value = GetValue(operatorAst.Right);

                // (eq|ne) $null convert to empty criteria and cannot be merged with other values
                if (value == null && (StringComparer.OrdinalIgnoreCase.Equals(uniformOperator, "eq") ||
                    StringComparer.OrdinalIgnoreCase.Equals(uniformOperator, "ne")))
                {
                    // Returning false sends the group to ConvertToComplexItem, where the null
                    // comparison becomes its own empty item.
                    return false;
                }

                tmpValues.Add(value);
            }

            resultItem = new SimpleCriteriaItem();
            resultItem.Property = uniformProperty;
            resultItem.Operator = uniformOperator;
            // The group's and/or becomes the operator between values, so "cn -eq 'a' -and cn -eq
            // 'b'" requires both values.
            resultItem.ValueLogicalOperator = GetLogicalOperator(ast.LogicalOperator);

            foreach (var value in tmpValues)
            {
                resultItem.Values.Add(value);
            }

            return true;
        }

        /// <summary>
        /// Produces the criteria property name from the left side. A variable is resolved and
        /// converted with ToString; a constant is used as written. A null or empty name is returned
        /// without further mapping.
        /// </summary>
        private string ExtractPropertyName(PropertyNameExpressionAst ast)
        {
            string propertyName;

            if (ast is VariablePropertyNameExpressionAst variablePropertyName)
            {
                // Evaluate variable
                object varValue = ResolveVariableValue(variablePropertyName.VariableName, variablePropertyName.PropertyNames);

                propertyName = varValue?.ToString();
            }
            else
            {
                // just a constant
                propertyName = ((ConstantPropertyNameExpressionAst)ast).PropertyName;
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                return propertyName;
            }

            // handling prefix that forces the original property name
            if (propertyName.StartsWith(forceOriginalPropertyPrefix, System.StringComparison.OrdinalIgnoreCase))
            {
                return propertyName.Substring(forceOriginalPropertyPrefix.Length);
            }

            // if the property name does not start with "adm-SearchAttr" and the prefixed name
            // is a known virtual criteria property, the prefixed name is used
            {
                // A name without the prefix is retried with "adm-SearchAttr" prepended. If
                // CriteriaSchema knows that virtual property, the prefixed name is used; otherwise
                // the name is kept as given.
                if (!propertyName.StartsWith("adm-SearchAttr", System.StringComparison.OrdinalIgnoreCase))
                {
                    string propertyWithEffectivePrefix = "adm-SearchAttr" + propertyName;
                    if (CriteriaSchema.TryGetVirtualProperty(propertyWithEffectivePrefix, out _))
                    {
                        return propertyWithEffectivePrefix;
                    }
                }
            }

            return propertyName;
        }

        private static LogicalOperator GetLogicalOperator(TokenKind tokenKind)
        {
            return tokenKind == TokenKind.And ? LogicalOperator.And : LogicalOperator.Or;
        }

        /// <summary>
        /// For the right-hand value, a variable goes through the resolver and its property chain. A
        /// number or string literal gives the constant stored in its AST node.
        /// </summary>
        private object GetValue(ValueAst ast)
        {
            object value;

            if (ast is VariableValueAst variableAst)
            {
                value = ResolveVariableValue(variableAst.VariableName, variableAst.PropertyNames);
            }
            else
            {
                // constant
                value = ((ConstantExpressionAst)ast).Value;
            }

            return value;
        }

        /// <summary>
        /// Looks up the variable, unwraps a PSObject, then follows the dotted chain by reflection.
        /// For $u.Manager.Name, Manager is read from the resolver's value and Name from that
        /// result.
        /// </summary>
        private object ResolveVariableValue(string variableName, string[] propertyNames)
        {
            // Evaluate variable
            object value = variableValueResolver.GetValue(variableName);

            // value wrapped up as PSObject is converted back
            var pso = value as PSObject;
            if (pso != null)
            {
                value = pso.BaseObject;
            }

            if (propertyNames != null)
            {
                foreach (var propertyName in propertyNames)
                {
                    value = GetPropertyValue(value, propertyName);
                }
            }

            return value;
        }

        /// <summary>
        /// Uses Type.GetProperty with the default lookup, which finds public properties and matches
        /// the name with case. A missing property raises InvalidFilterException naming the property
        /// and the runtime type.
        /// </summary>
        private static object GetPropertyValue(object targetObject, string propertyName)
        {
            System.Type type = targetObject.GetType();

            PropertyInfo prop = type.GetProperty(propertyName);

            if (prop == null)
            {
                throw new InvalidFilterException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.ErrorPropertyNotFoundTemplate,
                    propertyName,
                    type.ToString()));
            }

            return prop.GetValue(targetObject, null);
        }

        /// <summary>
        /// Lists the operators that cannot be folded into one multi-value item: the date, range,
        /// empty/expired and in/notin operators. Lookup ignores case, and any operator not listed,
        /// such as eq, may be merged.
        /// </summary>
        static readonly HashSet<string> notMergeableOperators = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            // Adaxes special operators
            "willOccurIn",
            "willOccurInLessThan",
            "willOccurInMoreThan",

            "occurredAgo",
            "occurredLessThan",
            "occurredMoreThan",
            
            "gt",
            "ge",
            "lt",
            "le",

            "empty",
            "expired",
            
            // (not)in operator
            "in",
            "notin",
        };
    }
}
