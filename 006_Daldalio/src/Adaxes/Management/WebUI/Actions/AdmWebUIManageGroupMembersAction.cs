using System;
using System.Collections.Generic;

using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to manage members of a group.
    /// </summary>
    [XmlRoot("manageGroupMembership", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIManageGroupMembersAction : Parts.AdmWebUIAction,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIManageGroupMembersAction
    {
        #region Constructors

        /// <summary>
        /// Required by XmlSerializer; targetGroupSelection is created by its field initializer.
        /// </summary>
        public AdmWebUIManageGroupMembersAction()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_MANAGEGROUPMEMBERS.
        /// </summary>
        [XmlIgnore]
        public override Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MANAGE_GROUP_MEMBERS; }
        }

        /// <summary>
        /// Gets container of group selection related principals and settings.
        /// </summary>
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetGroupSelection TargetGroupSelection
        {
            // Never null, because both the initializer and the setter guard against it.
            get { return this.targetGroupSelection; }
        }

        /// <summary>
        /// Gets the settings which control elements which present on the form,
        /// displayed when the action is invoked.
        /// </summary>
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Base.IAdmWebUIManageGroupMembersSettings ManageMembersSettings
        {
            get
            {
                // A fresh empty instance is returned when nothing is stored, and it is not kept,
                // so edits to it are lost unless it is assigned back.
                return this.manageMembersSettings ?? new Base.AdmWebUIManageGroupMembersSettings();
            }
            set
            {
                // The cast throws for foreign interface implementations; null passes through and
                // the getter then falls back to an empty instance.
                this.manageMembersSettings = (Base.AdmWebUIManageGroupMembersSettings)value;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// See documentation of base class for method description.
        /// </summary>
        /// <param name="children">A result list of child containers.</param>
        protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
        {
            if (children == null)
            {
                throw new ArgumentNullException("children");
            }
            // The base containers are added first and the group selection last;
            // manageMembersSettings is not added as a child.
            base.AddChildContainers(children);
            children.Add(this.targetGroupSelection);
        }

        #endregion


        #region Internal Properties

        /// <summary>
        /// Gets container of group selection related principals and settings.
        /// </summary>
        [XmlElement("targetGroupSelection", Namespace = "http://daldalio.com/adaxes")]
        public Parts.AdmWebUITargetGroupSelection TargetGroupSelectionInternal
        {
            get { return this.targetGroupSelection; }
            // A missing targetGroupSelection element in the XML becomes an empty selection.
            set { this.targetGroupSelection = value ?? new Parts.AdmWebUITargetGroupSelection(); }
        }

        /// <summary>
        /// Gets the settings which control elements which present on the form,
        /// displayed when the action is invoked.
        /// </summary>
        [XmlElement("manageMembersSettings", Namespace = "http://daldalio.com/adaxes")]
        public Base.AdmWebUIManageGroupMembersSettings ManageMembersSettingsInternal
        {
            get
            {
                return this.manageMembersSettings;
            }
            set
            {
                // Null is stored as is, so this property can return null when the element is
                // absent.
                this.manageMembersSettings = value;
            }
        }
        #endregion

        #region Private Members
        private Parts.AdmWebUITargetGroupSelection targetGroupSelection = new Parts.AdmWebUITargetGroupSelection();
        private Base.AdmWebUIManageGroupMembersSettings manageMembersSettings;

        #endregion
    }
}
