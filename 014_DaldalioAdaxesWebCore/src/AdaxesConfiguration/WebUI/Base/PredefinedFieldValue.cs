/*
 * Pairs a value with a DirectoryPropertyType. The value is held as object and nothing checks that
 * it matches the type, so readers must cast it themselves.
 */
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
    public class PredefinedFieldValue
    {
        private readonly DirectoryPropertyType type;
        private readonly object value;

        public PredefinedFieldValue(DirectoryPropertyType type, object value)
        {
            this.type = type;
            this.value = value;
        }

        public DirectoryPropertyType Type
        {
            get { return type; }
        }

        public object Value
        {
            get { return value; }
        }
    }
}
