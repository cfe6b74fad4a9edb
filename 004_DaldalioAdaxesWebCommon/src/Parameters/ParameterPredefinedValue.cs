namespace Daldalio.Adaxes.Web.Common.Parameters
{
    /// <summary>
    /// Represents an immutable predefined value for the <see cref="ParameterListInfo"/>'s parameter.
    /// </summary>
    public class ParameterPredefinedValue
    {
        private readonly string displayName;
        private readonly string value;
        private readonly bool isDefault;

        /// <summary>
        /// Neither the display name nor the value is checked for null or duplicates here, and
        /// nothing stops two entries in one list from both having isDefault set.
        /// </summary>
        public ParameterPredefinedValue(string displayName, string value, bool isDefault)
        {
            this.displayName = displayName;
            this.value = value;
            this.isDefault = isDefault;
        }

        /// <summary>
        /// Gets the user-facing name.
        /// </summary>
        public string DisplayName
        {
            get { return this.displayName; }
        }

        /// <summary>
        /// Gets the actual value.
        /// </summary>
        public string Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Gets a value indicating whether by default this value is selected.
        /// </summary>
        public bool IsDefault
        {
            get { return this.isDefault; }
        }
    }
}
