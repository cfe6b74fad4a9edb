/*
 * Wrapper that lets XmlSerializer write and read one redirection condition of any subtype. A known
 * condition is written as an element whose name is chosen from its runtime type. An unknown
 * condition's original XML element is written back as it was, so unrecognized conditions survive a
 * load and save.
 */
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;

namespace Daldalio.Adaxes.Management.WebInterface.SignIn.RedirectionConditions
{
    public class RedirectionConditionHolder
    {
        #region Constructors

        public RedirectionConditionHolder()
        {
        }

        public RedirectionConditionHolder(RedirectionConditionBase instance)
        {
            this.instance = instance ?? throw new System.ArgumentNullException(nameof(instance));
        }

        #endregion

        #region Properties

        private RedirectionConditionBase instance;

        [XmlIgnore]
        public RedirectionConditionBase Instance => instance;

        [XmlElement("groupMember", Type = typeof(GroupMemberRedirectionCondition), Namespace = "http://daldalio.com/adaxes")]
        [XmlElement("businessUnit", Type = typeof(BusinessUnitRedirectionCondition), Namespace = "http://daldalio.com/adaxes")]
        [XmlElement("attrOperatorValue", Type = typeof(AttrOperatorValueRedirectionCondition), Namespace = "http://daldalio.com/adaxes")]
        [XmlElement("isUser", Type = typeof(UserRedirectionCondition), Namespace = "http://daldalio.com/adaxes")]
        [XmlElement("location", Type = typeof(LocationRedirectionCondition), Namespace = "http://daldalio.com/adaxes")]
        public RedirectionConditionBase SupportedCondition
        {
            get
            {
                // Returns null for an unknown condition, so the serializer emits no typed element
                // and UknownElements writes the raw XML instead.
                if (instance is UnknownRedirectionCondition)
                {
                    return null;
                }

                return instance;
            }
            set
            {
                // A null value is ignored, so it never clears an instance that the other property
                // has set.
                if (value != null)
                {
                    instance = value;
                }
            }
        }

        [XmlAnyElement]
        public XmlElement[] UknownElements
        {
            get
            {
                if (instance is UnknownRedirectionCondition unknown)
                {
                    return [unknown.XmlElement];
                }

                return null;
            }
            set
            {
                if (value != null && value.Length > 0)
                {
                    // Only the first unmatched element is kept; any further ones are dropped.
                    instance = UnknownRedirectionCondition.Create(value[0]);
                }
            }
        }

        #endregion
    }
}
