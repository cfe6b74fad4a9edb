/*
 * Base for typed views over PowerShell objects. A subclass registers named PSProperty entries,
 * LoadFromPSObject fills them from a cmdlet result through each converter, and
 * ToPSCommandParameters or ToPSObject send them back out. Lookups ignore case. Multi-valued
 * changes are stored as the property's value: a table with Add and Remove arrays.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Linq;

    internal abstract class PSPropertySet : IEnumerable<PSProperty>
    {
        /// <summary>
        /// Keyed case-insensitively, so "name" and "Name" refer to the same property, and adding
        /// either as a duplicate throws.
        /// </summary>
        private readonly Dictionary<string, PSProperty> properties = new Dictionary<string, PSProperty>(StringComparer.OrdinalIgnoreCase);

        protected enum ValueModification
        {
            Add,
            Remove
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<PSProperty> GetEnumerator()
        {
            foreach (var pair in properties)
            {
                yield return pair.Value;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that was never registered; call ContainsProperty
        /// first when unsure.
        /// </summary>
        public PSProperty this[string name]
        {
            get { return properties[name]; }
        }

        protected IDictionary<string, PSProperty> Properties
        {
            get { return properties; }
        }

        public virtual bool ContainsModifications()
        {
            return properties.Any(x => x.Value.IsValueModified);
        }

        public bool ContainsProperty(string propertyName)
        {
            return properties.ContainsKey(propertyName);
        }

        /// <summary>
        /// Only modified values become parameters, named by PSProperty.Name rather than the
        /// dictionary key. A value explicitly set to null is still sent.
        /// </summary>
        public virtual void ToPSCommandParameters(PSCommand psCommand)
        {
            foreach (var pair in properties)
            {
                if (pair.Value.IsValueModified)
                {
                    psCommand.AddParameter(pair.Value.Name, pair.Value.ConvertValueToPowerShell());
                }
            }
        }

        /// <summary>
        /// Unlike ToPSCommandParameters, this writes every registered property with its converted
        /// value, modified or not, under the dictionary key.
        /// </summary>
        public PSObject ToPSObject()
        {
            var psObject = new PSObject();

            foreach (var pair in Properties)
            {
                psObject.Properties.Add(new PSNoteProperty(pair.Key, pair.Value.ConvertValueToPowerShell()));
            }

            return psObject;
        }

        /// <summary>
        /// Result properties are found by name. A missing or null one leaves the current value and
        /// its modified flag untouched. Every loaded value goes through the Value setter and
        /// becomes modified, so call MarkAllPropertiesAsUnmodified afterwards if only later edits
        /// should be sent.
        /// </summary>
        public void LoadFromPSObject(PSObject psObject)
        {
            foreach (var pair in properties)
            {
                var psValue = psObject.Properties[pair.Value.Name];

                if (psValue != null && psValue.Value != null)
                {
                    var value = psValue.Value;
                    if (pair.Value.Converter != null)
                    {
                        value = pair.Value.Converter.ConvertFromPowerShell(value);
                    }

                    pair.Value.Value = value;
                }
            }
        }

        public object GetPropertyValue(string propertyName)
        {
            // Throws for an unknown name, like the indexer.
            return Properties[propertyName].Value;
        }

        protected void MarkAllPropertiesAsUnmodified()
        {
            foreach (var pair in Properties)
            {
                pair.Value.IsValueModified = false;
            }
        }

        /// <summary>
        /// Reads the Add or Remove array from a modification table. Returns null if none is set or
        /// if the stored table is neither an IDictionary&lt;string, T[]&gt; nor an IDictionary.
        /// </summary>
        protected T[] GetPropertyModification<T>(string propertyName, ValueModification mod)
        {
            // A typed dictionary is tried first. Otherwise any IDictionary is read, such as the
            // Hashtable written by SetPropertyModification, and an entry that is not a T[] comes
            // back as null.
            var modifications = Properties[propertyName].Value as IDictionary<string, T[]>;
            if (modifications != null && modifications.ContainsKey(GetValueModificationKey(mod)))
            {
                return modifications[GetValueModificationKey(mod)];
            }

            var table = Properties[propertyName].Value as IDictionary;
            if (table != null && table.Contains(GetValueModificationKey(mod)))
            {
                return table[GetValueModificationKey(mod)] as T[];
            }

            return null;
        }

        /// <summary>
        /// Reuses an existing Hashtable, so setting Add keeps any Remove array and vice versa. For
        /// example, setting Add to ["a"] and then Remove to ["b"] leaves one table with both keys.
        /// A value of any other type, including a typed dictionary, is replaced by a new
        /// case-insensitive Hashtable. Reassigning Value marks the property modified.
        /// </summary>
        protected void SetPropertyModification<T>(string propertyName, ValueModification mod, T[] values)
        {
            var modifications = Properties[propertyName].Value as Hashtable;
            if (modifications == null)
            {
                modifications = new Hashtable(StringComparer.OrdinalIgnoreCase);
            }

            modifications[GetValueModificationKey(mod)] = values;
            Properties[propertyName].Value = modifications;
        }

        /// <summary>
        /// Maps the enum to the "Add" and "Remove" keys; any other value, such as a cast integer,
        /// throws.
        /// </summary>
        private static string GetValueModificationKey(ValueModification mod)
        {
            switch (mod)
            {
                case ValueModification.Add:
                    return "Add";

                case ValueModification.Remove:
                    return "Remove";

                default:
                    throw new ArgumentOutOfRangeException("mod", mod, null);
            }
        }
    }
}
