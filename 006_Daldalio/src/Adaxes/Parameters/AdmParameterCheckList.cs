using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Adsi.Resources;
using System;
using System.Linq;

namespace Daldalio.Adaxes.Parameters
{
    /// <summary>
    /// Represents a list of values and checkboxes. Every list item may have its own value.
    /// </summary>
    [ComVisible(true)]
    public class AdmParameterCheckList : AdmParameterBase, IAdmParameterCheckList
    {
        #region Constant

        private const string CurrentXmlVersion = "1.0";

        private const string XmlElementItems        = "items";
        private const string XmlElementItem         = "item";

        private const string XmlAttributeSeparator  = "separator";
        private const string XmlAttributeMinItems   = "minItems";

        #endregion

        #region Fields

        /// <summary>
        /// Item order matches the positions of value arrays given to ValueToString.
        /// </summary>
        IAdmParameterCheck[] items;
        private string separator;
        private int minSelectedItems = 0;

        #endregion

        #region IAdmParameterCheckList members

        /// <summary>Gets or sets the list of items.</summary>
        public IAdmParameterCheck[] Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>Gets or sets the item separator.</summary>
        public string Separator
        {
            get { return separator; }
            set { separator = value; }
        }

        /// <summary>Gets or sets the minimum number of selected checkboxes.</summary>
        public int MinimumSelectedItems
        {
            get { return minSelectedItems; }
            set { minSelectedItems = value; }
        }

        /// <summary>Creates item, that belongs to the class, which implements the parameter.</summary>
        /// <returns>Item, that belongs to the class, which implements the parameter.</returns>
        public virtual IAdmParameterCheck CreateItem()
        {
            return new AdmParameterCheck();
        }

        #endregion

        #region AdmParameterBase members

        /// <summary>Gets default value for the parameter.</summary>
        /// <returns>
        /// default value for the parameter, array of default values of items, or <see langword="null"/>, if
        /// <see cref="AdmParameterBase.DefaultValue"/> is <see langword="null"/> or the array is empty or
        /// none of the items has its state set to default.
        /// </returns>
        public override object DefaultValue
        {
            // When no explicit default is set, the default is built from the IDs of items whose
            // default state is 1 (checked). This ID array is the form ConvertToValueArray
            // recognises when the first entry passes IsParameterId.
            get
            {
                object value = base.DefaultValue;

                if ( value == null && this.Items != null )
                {
                    List<string> defValues = new List<string>();
                    foreach(var item in this.Items)
                    { 
                        if( item != null && 1 == item.DefaultState )
                        {
                            defValues.Add( ((IAdmParameter)item).ID );
                        }
                    }

                    // The default stays null rather than an empty array when no item is checked by
                    // default.
                    if ( defValues.Count > 0 )
                    {
                        value = defValues.ToArray();
                    }
                }

                return value;
            }
        }

        /// <summary>Gets parameter type.</summary>
        protected override ADM_PARAMETERTYPE_ENUM ParameterType
        {
            get { return ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECKLIST; }
        }

        /// <summary>Gets the string, that represents the parameter.</summary>
        /// <param name="valueArg">Value to convert.</param>
        /// <param name="valueTargetArg">Value target.</param>
        /// <returns></returns>
        public override string ValueToString(object valueArg, ADM_VALUETARGET_ENUM valueTargetArg)
        {
            object[] valArray = ConvertToValueArray(valueArg, true);
            // A null value gives an empty string. An empty or missing item list has already thrown
            // inside ConvertToValueArray.
            if (valArray == null) return string.Empty;

            // A positional value must have exactly one entry per item, including null items. An ID
            // array has already been expanded to this length.
            if (valArray.Length != this.items.Length)
            {
                throw new InvalidParameterValueException(string.Format(CultureInfo.CurrentCulture, 
                    ParameterStrings.ErrorParamCheckListLengthInvalid, DisplayName));
            }

            StringBuilder sb = new StringBuilder(this.items.Length * 2);

            for (int i = 0; i < this.items.Length; i++)
            {
                // Null items, null entries and items that render to empty text add nothing. They
                // also add no separator, so no doubled separators appear.
                if (this.items[i] == null) continue;

                object oval = valArray[i];
                if (oval == null) continue;

                string sval = ((IAdmParameter)this.items[i]).ValueToString( oval, valueTargetArg );
                if( string.IsNullOrEmpty(sval) )
                {
                    continue;
                }

                // The separator goes only between emitted values, never before the first. For
                // example "a" and "b" with ";" give "a;b".
                if ( !string.IsNullOrEmpty(this.Separator) && sb.Length != 0 )
                {
                    sb.Append(this.Separator);
                }

                sb.Append(sval);
            }

            // For LDAP, each item's text has already been escaped by the item itself, and the
            // joined string is escaped again here.
            switch (valueTargetArg)
            {
                case ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR:
                    return sb.ToString();
                default: //.ADM_VALUE_FOR_LDAP
                    return Transform.EscapeLdapFilterValue(sb.ToString());
            }
        }
        #endregion

        #region IXmlSerializable members

        /// <summary>Serializes private properties to XML writer.</summary>
        /// <param name="writer">XmlWriter to serialize at.</param>
        protected override void WriteXmlTypeSpecific(XmlWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            XmlSerializationHelper.WriteVersionAttribute(writer, CurrentXmlVersion);
            
            // The items are written as child elements after all attributes, because an XmlWriter
            // cannot add attributes once element content has started.
            writer.WriteAttributeString(XmlAttributeSeparator, this.separator);
            XmlSerializationHelper.WriteIntAttribute(writer, XmlAttributeMinItems, null, this.minSelectedItems);

            writer.WriteStartElement(XmlElementItems);

            if (this.items != null)
            {
                foreach (IAdmParameterCheck item in this.items)
                {
                    // Null items are skipped, so reading the XML back drops them and shifts the
                    // positions of later items.
                    if (item == null) continue;

                    IXmlSerializable serializable = item as IXmlSerializable;
                    if (serializable == null)
                    {
                        throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, ParameterStrings.ErrorCantCastParamTemplate, typeof(IXmlSerializable)));
                    }

                    writer.WriteStartElement(XmlElementItem);
                    serializable.WriteXml(writer);
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>Deserializes object from XML reader.</summary>
        /// <param name="reader">XmlReader to deserialize from.</param>
        protected override void ReadXmlTypeSpecific(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");

            this.separator = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributeSeparator, null, true);
            this.minSelectedItems = XmlSerializationHelper.ReadIntAttribute(reader, XmlAttributeMinItems, null, true);
            
            List<IAdmParameterCheck> tmpItems = new List<IAdmParameterCheck>();
            // An items element with no item children leaves the list null, not empty.
            if (reader.ReadToDescendant(XmlElementItems))
            {
                if (reader.ReadToDescendant(XmlElementItem))
                {
                    do
                    {
                        // CreateItem is virtual, so a subclass decides the concrete item type read
                        // back.
                        IAdmParameterCheck item = CreateItem();

                        IXmlSerializable serializable = item as IXmlSerializable;
                        if (serializable == null)
                        {
                            throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, ParameterStrings.ErrorCantCastParamTemplate, typeof(IXmlSerializable)));
                        }

                        serializable.ReadXml(reader);
                        tmpItems.Add(item);

                    } while (reader.ReadToNextSibling(XmlElementItem));
                }
            }
			
            if (tmpItems.Count > 0)
            {
                this.items = tmpItems.ToArray();
            }
            else
            {
                this.items = null;
            }

            // Moves the reader past the current node once the items have been read.
            reader.Read();
        }
        #endregion

        #region ISupportValueReferences Methods

        /// <summary>
        /// Resolves value references.
        /// </summary>
        /// <param name="contextFactory">
        /// If not <see langword="null"/>, this factory is used to create instances of <see cref="IResolveValueReferenceContext"/> that is passed to resolvers.
        /// </param>
        /// <param name="warnings">
        /// Any warnings encountered during resolving.
        /// </param>
        internal override AdmParameterBase ResolveValueReferences(IResolveValueReferenceContextFactory contextFactory, out string[] warnings)
        {
            warnings = null;
            // Each non-null item is resolved separately into a new array on the clone, so the
            // clone never shares item objects with this instance.
            AdmParameterCheckList resolvedParameter = (AdmParameterCheckList)MemberwiseClone(false);

            var warningsList = new System.Collections.Generic.List<string>();
            
            if ( Items != null && Items.Length > 0 )
            {
                resolvedParameter.Items = new IAdmParameterCheck[Items.Length];
                for (int itemIndex = 0; itemIndex < Items.Length; ++itemIndex)
                {
                    IAdmParameterCheck item = Items[itemIndex];
                    IAdmParameterCheck resolvedItem = null;
                    if ( item != null )
                    {
                        AdmParameterBase itemBase = item as AdmParameterBase;
                        if (itemBase == null)
                        {
                            throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, ParameterStrings.ErrorCantCastParamTemplate, typeof(AdmParameterBase)));
                        }
                        resolvedItem = (IAdmParameterCheck)itemBase.ResolveValueReferences(contextFactory, out string[] itemWarnings);
                        if ( itemWarnings != null )
                        {
                            warningsList.AddRange(itemWarnings);
                        }
                    }
                    // Null items stay null at the same index, so positions still line up with
                    // value arrays.
                    resolvedParameter.Items[itemIndex] = resolvedItem;
                }
            }

            if (warningsList.Count > 0)
            {
                warnings = warningsList.ToArray();
            }
            return resolvedParameter;
        }

        #endregion ISupportValueReferences Methods

        #region Private static helper methods

        /// <summary>
        /// Convert a value, that specifies the state of the checkboxes, to an array of compatible values.
        /// </summary>
        /// <param name="parameter">The checkbox list parameter.</param>
        /// <param name="value">Value to complete.</param>
        /// <param name="checkMinSelectedItems">Indicates whether to check the minimum number of selected
        /// checkboxes (<see cref="IAdmParameterCheckList.MinimumSelectedItems"/>) against the number
        /// of selected checkboxes in the value.</param>
        /// <returns>Array of values for the list items.</returns>
        internal static object[] ConvertToValueArray(IAdmParameterCheckList parameter, object value, bool checkMinSelectedItems)
        {
            AdmParameterCheckList adm = parameter as AdmParameterCheckList;
            if (adm == null)
            {
                throw new InvalidOperationException();
            }

            return adm.ConvertToValueArray(value, checkMinSelectedItems);
        }

        /// <summary>
        /// Convert a value, that specifies the state of the checkboxes, to an array of compatible values.
        /// </summary>
        /// <param name="value">Value to complete.</param>
        /// <param name="checkMinSelectedItems">Indicates whether to check the minimum number of selected
        /// checkboxes (<see cref="IAdmParameterCheckList.MinimumSelectedItems"/>) against the number
        /// of selected checkboxes in the value.</param>
        /// <returns>Array of values for the list items.</returns>
        private object[] ConvertToValueArray(object value, bool checkMinSelectedItems)
        {
            // A list with no items throws even for a null value, so this check comes before the
            // null check.
            if (this.items == null || this.items.Length == 0) 
            {
                throw new InvalidParameterValueException(string.Format(CultureInfo.CurrentCulture, 
                    ParameterStrings.ErrorParamCheckListItemsNotDefined, this.DisplayName));
            }
            if (value == null) return null;

            // A string array is taken as selected item IDs when it is empty or its first entry
            // looks like a parameter ID. Any other value is taken as per-position states.
            bool valAsIds = false;
            if (value is string[])
            {
                var stringValues = (string[])value;
                if (stringValues.Length == 0)
                {
                    valAsIds = true;
                }
                else
                {
                    valAsIds = AdmParameterBase.IsParameterId(stringValues[0]);
                }
            }
            if (valAsIds)
            {
                int numSelected = 0;
                // ID matching ignores case, and duplicate IDs count once.
                var valuesAsIds = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
                string[] ids = (string[])value;
                for (int i = 0; i < ids.Length; ++i)
                {
                    valuesAsIds.Add(ids[i]);
                }

                int[] valuesAsStates = new int[this.items.Length];
                for (int i = 0; i < this.items.Length; i++)
                {
                    var item = this.items[i];
                    if ( item != null )
                    {
                        int state = valuesAsIds.Contains(((IAdmParameter)item).ID) ? 1 : 0;
                        valuesAsStates[i] = state;
                        if (state == 1)
                        {
                            ++numSelected;
                        }
                    }
                }
                // The ID form is replaced by per-position states 1 or 0; null items are left at 0.
                // For example, items A, B, C with value {"C"} give {0,0,1}.
                value = valuesAsStates;

                // The minimum number of selections is enforced only for the ID form; positional
                // state arrays are not counted.
                if (checkMinSelectedItems && this.MinimumSelectedItems > 0 && numSelected < this.MinimumSelectedItems)
                {
                    throw new InvalidParameterValueException(string.Format(CultureInfo.CurrentCulture, ParameterStrings.ErrorParamCheckListMinSelectedCheckboxesTemplate, this.DisplayName, this.MinimumSelectedItems));
                }
            }

            object[] valArray;

            Array valArr = value as Array;
            if (valArr != null)
            {
                valArray = valArr.Cast<object>().ToArray();
            }
            else
            {
                // A single non-array value becomes a one-element array. This passes the length
                // check in ValueToString only for a one-item list.
                valArray = new object[] { value };
            }

            return valArray;
        }

        #endregion
    }
}
