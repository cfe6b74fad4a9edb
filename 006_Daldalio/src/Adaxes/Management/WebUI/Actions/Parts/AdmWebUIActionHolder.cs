using System;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
    /// <summary>
    /// Represents auxiliary class to hold
    /// all possible types of actions thus allowing
    /// serialization-deserialization of any action via XmlSerializer.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class is used only for XML serialization or deserialization
    /// and should not be instantiated directly.
    /// </para>
    /// <para>
    /// For details see the Remarks section
    /// of the <see cref="AdmWebUIActionCollection" /> class help.
    /// </para>
    /// </remarks>
    public class AdmWebUIActionHolder
    {
        // Creation.

        /// <summary>
        /// Creates the object.
        /// </summary>
        /// <remarks>
        /// This constructor is used for deserialization.
        /// </remarks>
        public AdmWebUIActionHolder()
        {}

        /// <summary>
        /// Creates the object.
        /// </summary>
        /// <param name="action">
        /// The action to be stored in the created holder.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// <i>action</i> is a <c>null</c> reference.
        /// </exception>
        /// <remarks>
        /// <para>
        /// This constructor is used for serialization.
        /// </para>
        /// <para>
        /// The <see cref="Action">Action</see> property
        /// of the created object will return
        /// the provided action.
        /// </para>
        /// </remarks>
        public AdmWebUIActionHolder(AdmWebUIAction action)
        {
            // A holder made for serialization must carry an action, or both SupportedAction and
            // UknownElements would write nothing.
            if (action == null)
                throw new ArgumentNullException("action");

            this.action = action;
        }

        // Properties

        /// <summary>
        /// Returns the action
        /// held by the object.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If the held action is supported,
        /// it is returned as is; otherwise
        /// the <see cref="AdmWebUIUnknownAction">
        /// AdmWebUIUnknownAction</see>
        /// instance holding the unsupported element is returned.
        /// </para>
        /// <para>
        /// When the object is created
        /// by the serializer this property returns
        /// null until an action is deserialized.
        /// </para>
        /// </remarks>
        [XmlIgnore]
        public AdmWebUIAction Action
        {
            get { return this.action; }
        }

        /// <summary>
        /// This property is used for serialization only.
        /// </summary>
        [XmlElement("addGroupMember",     typeof(AdmWebUIAddGroupMemberAction))]
        [XmlElement("changePassword",     typeof(AdmWebUIChangePasswordAction))]
        [XmlElement("copyObject",         typeof(AdmWebUICopyObjectAction))]
        [XmlElement("createExchangeMailbox",         typeof(AdmWebUICreateExchangeMailboxAction))]
        [XmlElement("createObject",       typeof(AdmWebUICreateObjectAction))]
        [XmlElement("customCommand",      typeof(AdmWebUICustomCommandAction))]
        [XmlElement("deleteObject",       typeof(AdmWebUIDeleteObjectAction))]
        [XmlElement("disableAccount",     typeof(AdmWebUIDisableAccountAction))]
        [XmlElement("enableAccount",      typeof(AdmWebUIEnableAccountAction))]
        [XmlElement("externalLink",       typeof(AdmWebUIExternalLinkAction))]
        [XmlElement("manageGroupMembership",       typeof(AdmWebUIManageGroupMembersAction))]
        [XmlElement("modifyExchangeProperties",       typeof(AdmWebUIModifyExchangePropertiesAction))]
        [XmlElement("modifyO365Properties",       typeof(AdmWebUIModifyO365PropertiesAction))]
        [XmlElement("modifyObject",       typeof(AdmWebUIModifyObjectAction))]
        [XmlElement("moveExchangeMailbox",        typeof(AdmWebUIMoveExchangeMailboxAction))]
        [XmlElement("moveObject",         typeof(AdmWebUIMoveObjectAction))]
        [XmlElement("restoreObject",      typeof(AdmWebUIRestoreObjectAction))]
        [XmlElement("removeGroupMember",  typeof(AdmWebUIRemoveGroupMemberAction))]
        [XmlElement("resetPassword",      typeof(AdmWebUIResetPasswordAction))]
        [XmlElement("sendSms",            typeof(AdmWebUISendSmsAction))]
        [XmlElement("unlockAccount",      typeof(AdmWebUIUnlockAccountAction))]
        [XmlElement("viewObject",         typeof(AdmWebUIViewObjectAction))]
        [XmlElement("convertMailbox",         typeof(AdmWebUIConvertMailboxAction))]
        [XmlElement("resetMultifactorAuthentication",     typeof(AdmWebUIResetMultifactorAuthenticationAction))]
        public AdmWebUIAction SupportedAction
        {
            // Getter.
            get
            {
                // An unknown action is written only through UknownElements, so returning null here
                // keeps the serializer from also writing it as a known element.
                if (this.action is AdmWebUIUnknownAction)
                {
                    return null;
                }

                return this.action;
            }

            // Setter.
            set
            {
                // The serializer may call this setter with null when no known element was read, so
                // null is ignored to keep an action already set by UknownElements.
                if (value != null)
                {
                    this.action = value;
                }
            }
        }

        /// <summary>
        /// This property is used for serialization only.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] UknownElements
        {
            get
            {
                // Only a held AdmWebUIUnknownAction yields raw XML; every other action is written
                // through SupportedAction instead.
                AdmWebUIUnknownAction unknownAction = this.action as AdmWebUIUnknownAction;
                if (unknownAction == null)
                {
                    return null;
                }

                // The stored element is written back unchanged, so an action type this build does
                // not know survives a load and save.
                return new XmlElement[] { unknownAction.XmlElement };
            }

            set
            {
                // Only the first unrecognized element becomes the action and any further ones are
                // dropped, so a holder always keeps exactly one action.
                if (value != null && value.Length > 0)
                {
                    this.action = AdmWebUIUnknownAction.Create(value[0]);
                }
            }
        }

        private AdmWebUIAction     action;
    }
}
