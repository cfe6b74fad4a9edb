using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// <para>
    /// This class creates an additional abstration level above the low-level value reference expression.
    /// It interprets each low-level expression item and breaks them into valid and invalid items.
    /// </para>
    /// 
    /// <para>
    /// A valid value reference is a value that starts and ends with '%' marks and contains
    /// a valid property name or property alias in between. Valid items are represented by ValidValueReferenceExpressionItem instances.</para>
    /// 
    /// <para>
    /// All content that is invalid is ignored in generation and represented by InvalidValueReferenceExpressionItem instances.
    /// </para>
    /// </summary>
    public class ValueReferenceExpression
    {
        private ReadOnlyCollection<ValueReferenceExpressionItem> items;

        /// <summary>
        /// Initializes a new instance of the Daldalio.Adaxes.Utils.ValueReferences.ValueReferenceExpression
        /// class using the specified string as a value.
        /// </summary>
        /// <param name="value"></param>
        public ValueReferenceExpression(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            // Parsing fills the items field; an empty string is allowed and yields an empty item
            // list.
            ParseValueReference(value);
        }

        /// <summary>
        /// Initializes a new instance of the Daldalio.Adaxes.Utils.ValueReferences.ValueReferenceExpression
        /// class using the list of items.
        /// </summary>
        /// <param name="items"></param>
        public ValueReferenceExpression(IList<ValueReferenceExpressionItem> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            // The collection wraps the caller's list rather than copying it, so later changes to
            // that list show through this expression.
            this.items = new ReadOnlyCollection<ValueReferenceExpressionItem>(items);
        }

        /// <summary>
        /// Returns a string representation of the expression.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (ValueReferenceExpressionItem item in this.Items)
            {
                sb.Append(item);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gets a collection of valid and invalid items.
        /// </summary>
        public ReadOnlyCollection<ValueReferenceExpressionItem> Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// Returns a collection of raw invalid value references joined with '%' contained in the expression. 
        /// </summary>
        public ReadOnlyCollection<string> InvalidReferences
        {
            get
            {
                List<string> invalidReferences = new List<string>();
                foreach (ValueReferenceExpressionItem item in this.Items)
                {
                    if (!item.IsValid)
                    {
                        // Invalid items print as their raw text, including the enclosing '%'
                        // marks.
                        invalidReferences.Add(item.ToString());
                    }
                }

                return invalidReferences.AsReadOnly();
            }
        }

        /// <summary>
        /// Resolves all aliases in all valid value references contained in the expression.
        /// </summary>
        /// <param name="aliasResolver"></param>
        public void ResolveAllAliases(IPropertyAliasResolver aliasResolver)
        {
            if (aliasResolver == null)
            {
                throw new ArgumentNullException(nameof(aliasResolver));
            }

            ReadOnlyCollection<ValueReference> valueReferences = this.FindAllValueReferences();
            foreach (ValueReference valueReference in valueReferences)
            {
                valueReference.ResolveAlias(aliasResolver);
            }
        }

        /// <summary>
        /// Returns a collection of valid value references contained in the expression.
        /// </summary>
        /// <returns>a collection of valid value references</returns>
        public ReadOnlyCollection<ValueReference> FindAllValueReferences()
        {
            // Only items that carry a value reference are collected, so plain-text and invalid
            // items are skipped; the result may be empty.
            List<ValueReference> items = new List<ValueReference>(this.items.Count);
            foreach (ValueReferenceExpressionItem item in this.Items)
            {
                if (item.ValueReference != null)
                {
                    items.Add(item.ValueReference);
                }
            }
            return items.AsReadOnly();
        }

        /// <summary>
        /// Returns a boolean value that indicates whether the specified string contains any valid value references.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool ContainsValueReferences(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return false;
            }
            ValueReferenceExpression expression = new ValueReferenceExpression(str);
            return expression.FindAllValueReferences().Count > 0;
        }

        /// <summary>
        /// Returns a boolean value that indicates whether the given string contains '%' value
        /// delimiter.
        /// </summary>
        public static bool ContainsValueReferencesDelimiter(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return false;
            }
            return str.IndexOf('%') >= 0;
        }

        /// <summary>
        /// <para>Removes all valid value references in the given string.</para>
        /// <para>Also removes escape sequences.</para>
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string RemoveValueReferences(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return str;
            }

            ValueReferenceExpression expression = new ValueReferenceExpression(str);
            List<ValueReferenceExpressionItem> filteredItems = new List<ValueReferenceExpressionItem>(expression.Items.Count);
            foreach (ValueReferenceExpressionItem item in expression.Items)
            {
                // Only plain-text items survive. Valid references and invalid raw '%...%' runs are
                // both dropped, and escaped '%%' pairs come back as a single '%' because the plain
                // items already hold the collapsed text.
                if ((item.ValueReference == null) && item.IsValid)
                {
                    filteredItems.Add(item);
                }
            }
            return new ValueReferenceExpression(filteredItems).ToString();
        }

        /// <summary>
        /// Breaks the given string into low-level expression items and then uses this information
        /// to create high-level expression items.
        /// </summary>
        /// <param name="value"></param>
        private void ParseValueReference(string value)
        {
            LowLevelValueReferenceExpression llExpression = new LowLevelValueReferenceExpression(value);

            LowLevelValueReferenceExpressionItem[] llItems = llExpression.GetItems();
            LowLevelValueReferenceExpressionCharInfo[] chars = llExpression.GetCharsInfo();

            List<ValueReferenceExpressionItem> items = new List<ValueReferenceExpressionItem>(llItems.Length);
            foreach (LowLevelValueReferenceExpressionItem llItem in llItems)
            {
                if (llItem.IsValueReference)
                {
                    if (llItem.IsValid)
                    {
                        // a valid value reference
                        ValueReference valueReference = ValueReference.BuildFromLowLevelObjects(chars, llItem.StartIndex);
                        items.Add(new ValidValueReferenceExpressionItem(valueReference));
                    }
                    else
                    {
                        // start and end '%%' chars with all chars between
                        StringBuilder sb = new StringBuilder(llItem.Length);
                        // The copy stops at the end of the character array, so an item whose
                        // length runs past the input is cut short rather than read out of range.
                        for (int i = 0; i < llItem.Length; i++)
                        {
                            int index = llItem.StartIndex + i;
                            if (index >= chars.Length)
                            {
                                break;
                            }
                            sb.Append(chars[index].Char);
                        }
                        if (sb.Length > 0)
                        {
                            // Zero-length runs add no item, so the item list never contains an
                            // empty invalid entry.
                            items.Add(new InvalidValueReferenceExpressionItem(sb.ToString()));
                        }
                    }
                }
                else
                {
                    // all environment value reference chars, extra '%' chars are not added
                    StringBuilder sb = new StringBuilder(llItem.Length);
                    for (int i = 0; i < llItem.Length; i++)
                    {
                        int index = llItem.StartIndex + i;
                        if (index >= chars.Length)
                        {
                            break;
                        }
                        sb.Append(chars[index].Char);
                        if (chars[index].Char == '%')
                        {
                            // A '%' inside a plain run is taken as the first half of an escaped
                            // '%%' pair. Skipping the next index keeps one '%', so "a%%b" becomes
                            // "a%b".
                            i++;
                        }
                    }
                    if (sb.Length > 0)
                    {
                        // Zero-length runs add no item, so the item list never contains an empty
                        // plain-text entry.
                        items.Add(new PlainStringValueReferenceExpressionItem(sb.ToString()));
                    }
                }
            }

            this.items = items.AsReadOnly();
        }
    }
}
