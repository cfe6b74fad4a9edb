/*
 * Links a property name to an array of predefined values. Both are kept as passed, so the array is
 * the caller's own instance and may be null.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
    public class PredefinedField
    {
        private readonly string propertyName;
        private readonly PredefinedFieldValue[] values;

        public PredefinedField(string propertyName, PredefinedFieldValue[] values)
        {
            this.propertyName = propertyName;
            this.values = values;
        }

        public string PropertyName
        {
            get { return propertyName; }
        }

        public PredefinedFieldValue[] Values
        {
            get { return values; }
        }
    }
}
