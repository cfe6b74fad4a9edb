using System.Xml;
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Messages
{
    /// <summary>
    /// OperationalNameValuePair class.
    /// </summary>
    [XmlRoot(
        Namespace = "urn:org:openspml:v2:util:xml",
        ElementName = "operationalNameValuePair")]
    public class OperationalNameValuePair
        : OpenContentXmlSerializableElement
    {
        /// <summary>
        /// Both fields stay null until set; a null property is simply left out by XmlSerializer
        /// when the attribute is written.
        /// </summary>
        private string name;
        private string val;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationalNameValuePair"/> class.
        /// </summary>
        public OperationalNameValuePair()
        {
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets name of the attribute.
        /// </summary>
        /// <value>Name of the attribute.</value>
        [XmlAttribute(AttributeName = "name")]
        public string Name
        {
            // No validation on get or set, because XmlSerializer has to be able to assign any
            // value, including null.
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets value of the attribute.
        /// </summary>
        /// <value>Value of the attribute.</value>
        [XmlAttribute(AttributeName = "value")]
        public string Value
        {
            get { return val; }
            set { val = value; }
        }
        #endregion
    }
}
