using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents an automation object that contains parameters for Exchange mail-enabled groups.
    /// </summary>
    [ComVisible(true),
    Guid("966EF2E7-911C-4869-BCC3-5581A2193B56"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailGroupParameters : IAdmExchangeMailParameters, IAdmExchangeParametersContainer
    {
        /// <summary>
        /// Exchange server responsible for group membership expansion. Expansion is the process used to deliver a
        /// message addressed to a group to the responsible members of each group. The group DL-Servers-SITE-A
        /// expands messages sent to it in site A, and DL-Servers-SITE-B expands messages sent to it in site B.
        /// </summary>
        Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference ExpansionServer
        { get; set; }
        /// <summary>
        /// Indicates whether the ExpansionServer setting is modified and should be written when the object is saved
        /// using IAdmObject.Save.
        /// </summary>
        bool ExpansionServerModificationEnabled
        { get; set; }

        /// <summary>
        /// Specifies whether users can retract themselves from or depart the group without approval from
        /// the group owner.
        /// </summary>
        ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM MemberDepartRestriction
        { get; set; }
        /// <summary>
        /// Indicates whether the MemberDepartRestriction setting is modified and should be written when the
        /// object is saved using IAdmObject.Save.
        /// </summary>
        bool MemberDepartRestrictionModificationEnabled
        { get; set; }

        /// <summary>
        /// Specifies whether users can add themselves to the group without approval from the group owner.
        /// </summary>
        ADM_EXCHANGE_MEMBERJOINTYPE_ENUM MemberJoinRestriction
        { get; set; }
        /// <summary>
        /// Indicates whether the MemberJoinRestriction setting is modified and should be written when the
        /// object is saved using IAdmObject.Save.
        /// </summary>
        bool MemberJoinRestrictionModificationEnabled
        { get; set; }

        /// <summary>
        /// Indicates whether a delivery report should be sent to the DL manager.
        /// </summary>
        bool ReportToManager
        { get; set; }
        /// <summary>
        /// Indicates whether the ReportToManager setting is modified and should be written when the
        /// object is saved using IAdmObject.Save.
        /// </summary>
        bool ReportToManagerModificationEnabled
        { get; set; }

        /// <summary>
        /// Indicates whether non-delivery reports are sent to the originator of a message.
        /// </summary>
        bool ReportToOriginator
        { get; set; }
        /// <summary>
        /// Indicates whether the ReportToOriginator setting is modified and should be written when the
        /// object is saved using IAdmObject.Save.
        /// </summary>
        bool ReportToOriginatorModificationEnabled
        { get; set; }

        /// <summary>
        /// Indicates whether Microsoft Exchange sends automatic replies to the message originator when
        /// the message is viewed by group members who are out of the office.
        /// </summary>
        bool SendOofMessageToOriginator
        { get; set; }
        /// <summary>
        /// Indicates whether the SendOofMessageToOriginator setting is modified and should be written when the
        /// object is saved using IAdmObject.Save.
        /// </summary>
        bool SendOofMessageToOriginatorModificationEnabled
        { get; set; } 
    }
}
