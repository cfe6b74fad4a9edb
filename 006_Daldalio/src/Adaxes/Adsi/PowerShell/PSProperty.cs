/*
 * Holds one named value of a property set, with an optional converter and a dirty flag. Assigning
 * Value always sets IsValueModified, even when the same value is assigned again. The set uses that
 * flag to decide which values become cmdlet parameters.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell
{
    internal class PSProperty
    {
        private readonly string name;
        private object value;
        private readonly PSPropertyConverter converter;
        private bool isValueModified;

        public PSProperty(string name)
            : this(name, null)
        {
        }

        public PSProperty(string name, PSPropertyConverter converter)
        {
            this.name = name;
            this.converter = converter;
        }

        public string Name
        {
            get { return name; }
        }

        public PSPropertyConverter Converter
        {
            get { return converter; }
        }

        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                isValueModified = true;
            }
        }

        public bool IsValueModified
        {
            get { return isValueModified; }
            set { isValueModified = value; }
        }

        /// <summary>
        /// A null value gives defaultValue, which is false unless the caller supplies another.
        /// </summary>
        public bool GetValueAsBoolean(bool defaultValue = false)
        {
            return GetValueAs(defaultValue);
        }

        public T GetValueAs<T>()
        {
            return GetValueAs(default(T));
        }

        /// <summary>
        /// Null yields defaultValue; otherwise the value is cast directly, so it must already be a
        /// T. For example, a boxed int read as long throws InvalidCastException.
        /// </summary>
        public T GetValueAs<T>(T defaultValue)
        {
            if (value == null)
            {
                return defaultValue;
            }

            return (T) value;
        }

        /// <summary>
        /// Without a converter, the stored value goes to PowerShell unchanged.
        /// </summary>
        public object ConvertValueToPowerShell()
        {
            if (converter != null)
            {
                return converter.ConvertToPowerShell(value);
            }

            return value;
        }
    }
}
