/*
 * Holds a property name and its preset values for a web UI field. Values are kept as concrete
 * AdsPropertyValue objects, exposed to callers through an interface array and to XML as a list of
 * strings built with AdsPropertyValue.Serialize and Deserialize.
 */
using System.Linq;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
    [System.Serializable]
    public class AdmWebUIPredefinedField : IAdmWebUIPredefinedField
    {
        private string propertyName;
        private AdsPropertyValue[] values;

        [XmlAttribute("PropertyName")]
        public string PropertyName
        {
            get { return propertyName; }
            set { propertyName = value; }
        }

        [XmlIgnore]
        public IADsPropertyValue[] Values
        {
            get
            {
                // Returns an empty array instead of null when nothing was set, and a new array on
                // each call, so editing it does not change the stored values.
                return values?.Cast<IADsPropertyValue>().ToArray()
                       ?? new IADsPropertyValue[0];
            }
            // Cast throws InvalidCastException if any element is another IADsPropertyValue
            // implementation. Assigning null stores null, which the getters then turn into empty
            // arrays.
            set { values = value?.Cast<AdsPropertyValue>().ToArray(); }
        }

        #region Internal Serialization Methods

        [XmlArray("propertyValue",
            Namespace = "http://vendor.example/adaxes")]
        [XmlArrayItem("add", typeof(string))]
        public string[] ValuesInternal
        {
            get
            {
                // Each value is turned into one string and written as an "add" item; no values
                // gives an empty list.
                return values?.Select(AdsPropertyValue.Serialize).ToArray()
                       ?? new string[0];
            }
            set
            {
                // A missing list becomes an empty array instead of null, so after deserialization
                // values is never null.
                values = value == null
                    ? new AdsPropertyValue[0]
                    : value.Select(AdsPropertyValue.Deserialize).ToArray();
            }
        }

        #endregion
    }
}
