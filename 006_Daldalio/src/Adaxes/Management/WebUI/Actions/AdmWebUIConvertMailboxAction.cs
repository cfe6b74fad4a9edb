/*
 * Describes a convert-mailbox web interface action whose only data is the target mailbox type. The
 * enum is exposed directly to callers and is stored in XML as an integer attribute named
 * mailboxType.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    [XmlRoot("modifyExchangeProperties", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIConvertMailboxAction : AdmWebUITargetObjectAction, IAdmWebUIConvertMailboxAction
    {
        private ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType;

        #region AdmWebUIActionBase Overrides

        [XmlIgnore()]
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CONVERT_MAILBOX; }
        }
        #endregion

        [XmlIgnore()]
        public ADM_MAILBOXTYPEFORCONVERSION_ENUM MailboxType
        {
            get { return this.mailboxType; }
            set { this.mailboxType = value; }
        }

        #region XML Serialization

        /// <summary>
        /// Serialized as the enum's underlying integer. The setter casts whatever integer the XML
        /// holds back to the enum type.
        /// </summary>
        [XmlAttribute("mailboxType")]
        public int MailboxTypeInternal
        {
            get { return (int)mailboxType; }
            set { mailboxType = (ADM_MAILBOXTYPEFORCONVERSION_ENUM)value; }
        }

        #endregion
    }
}
