/*
 * Implements one membership change as a SetPropertiesAction on a group's "member" property.
 * ChangeGroupMembershipAction.ToCommand builds it with one APPEND or DELETE entry holding the
 * member's GUID reference. Besides the property list, it keeps the group object, the group's GUID
 * and the member's object class. Only the GUID and class are serialized, so after reading XML the
 * group is rebound by GUID on first use. Display data is specialised only for that single-entry
 * shape and otherwise left to the base class.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Internal class to add an object to a group or remove it from a group.
    /// </summary>
    internal class ChangeGroupMembershipImplAction : SetPropertiesAction
    {
        #region Variables
        // specified group
        private IAdmObject group;
        // Guid of group
        private Guid groupGuid;
        // object class of the added or removed member
        private string memberType;

        // attributes constants
        private const string attrGroupGuid = "groupGuid";
        private const string attrMemberType = "memberType";
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ChangeGroupMembershipImplAction() : base() { }

        /// <summary>
        /// Creates new instance of ChangeGroupMembershipImplAction class.
        /// </summary>
        /// <param name="group">The specified group.</param>
        /// <param name="member">Added or deleted member.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined">Value indicating whether actions and cmdlets 
        /// should use pipeline or immediate execution mode.</param>
        public ChangeGroupMembershipImplAction(IAdmObject group, IAdmObject member, ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
            ExceptionHelper.ThrowIfNull(group, "group");
            ExceptionHelper.ThrowIfNull(member, "member");

            this.group = group;
            // The GUID is captured now because deserialization restores only the GUID, and the
            // Group getter rebinds from it.
            this.groupGuid = group.ObjectInfo.ObjectGuid;
            // Only the member's class name is kept, for display text; the member object itself is
            // not stored.
            this.memberType = AdsiHelper.GetObjectClassName(member);
        }
        #endregion

        #region Public Members

        private IAdmObject Group
        {
            get
            {
                // After default construction plus ReadXmlAttributes, the field is null, so the
                // first access binds by GUID and caches the result.
                if (group == null)
                {
                    try
                    {
                        group = AdmObjectBinder.BindToObject(groupGuid, ClientContext, false);
                    }
                    catch (COMException e) when (e.ErrorCode == ComHresult.FromWin32(Daldalio.Adaxes.Interop.ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                    {
                        // A deleted group yields null without being cached, so each later access
                        // retries the bind. Any other COM error propagates.
                        return null;
                    }
                }
                return group;
            }
        }
        #endregion
        #region Internal Implementation

        #region InternalActionMembers
        public override void WriteXml(XmlWriter writer)
        {
            // Both attributes are written before base.WriteXml because XmlWriter accepts
            // attributes only before any element content.
            XmlSerializationHelper.WriteGuidAttribute(writer, attrGroupGuid, null, groupGuid);
            writer.WriteAttributeString(attrMemberType, null, memberType);
            base.WriteXml(writer);
        }

        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);

            groupGuid = XmlSerializationHelper.ReadGuidAttribute(reader, attrGroupGuid, null, true);
            memberType = XmlSerializationHelper.ReadStringAttribute(reader, attrMemberType, null, true);
        }

        /// <summary>
        /// Convert the action to Operation Display Data.
        /// </summary>
        /// <param name="context">Operation display data context.</param>
        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            // ToCommand produces exactly one "member" entry, so that shape gets the specialised
            // text when ObjTypeFormat is set. A list with a second entry, or without "member",
            // falls back to the generic property-change description.
            if (!context.ObjTypeFormat
            || this.PropertyList.PropertyCount != 1
            ||  this.AdmPropertyList.ContainsEntry("member") == false)
            {
                base.BuildOperationDisplayData(context);
                return;
            }

            ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM actionType = GetActionType(this.AdmPropertyList.GetEntryWithoutCloning("member"));

            string groupNameContainer;
            if (Group != null)
            {
                groupNameContainer = context.DisplayDataHelper.GetObjectDisplayName(Group, ObjectDisplayNameOptions.None);
            }
            else
            {
                // When the group cannot be bound (for example, it was deleted), the GUID string
                // stands in for its name.
                groupNameContainer = context.Formatter.EncloseObjectName(groupGuid.ToString());
            }

            // The member's stored class name is turned into a display object type and inserted
            // into the type-name template.
            string typeName = String.Format(System.Globalization.CultureInfo.CurrentCulture,
                                            Strings.GetObjectNameSpecificTypeNameTemplate,
                                            BuildDisplayDataContext.GetDisplayObjType(memberType));

            string actionNameTemplate = ActionDescriptionHelper.GetChangeTheObjToGroupMembershipTemplate(actionType, isCapitalized: true);

            string actionName = String.Format(System.Globalization.CultureInfo.CurrentCulture,
                                              actionNameTemplate,
                                              typeName,
                                              groupNameContainer);
            context.ResultBuilder.SetPrimaryItem(actionName);
        }

        private static ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM GetActionType(IADsPropertyEntry entry)
        {
            // Only APPEND maps to add. Any other control code, such as the DELETE that ToCommand
            // uses for removal, is reported as remove.
            if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
            {
                return ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_ADD;
            }

            return ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_REMOVE;
        }
        #endregion
        #endregion
    }
}
