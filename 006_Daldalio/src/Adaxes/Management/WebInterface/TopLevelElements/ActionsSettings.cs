/*
 * Holds the Web interface action configuration: a global action list, named action groups that
 * each have their own actions, and approval-request settings. XML goes through the Internal
 * properties, and DTO conversion goes through ToDto and FromDto. FromDto rebuilds the global list
 * and, when the DTO has groups, the whole group collection. It reuses existing action instances
 * matched by Id, so an action can move between the global list and a group. The actions and groups
 * collections are reported as child containers so the base container walks them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Management.WebInterface.Actions;
using Daldalio.Adaxes.Management.WebInterface.Actions.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    [System.Xml.Serialization.XmlRoot("actionsSettings", Namespace = "http://daldalio.com/adaxes")]
    public class ActionsSettings : ConfigurationSettingsContainer
    {
        /// <summary>
        /// Not serialized directly; ActionsInternal carries the same collection to and from XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ActionCollection Actions => actions;

        [System.Xml.Serialization.XmlArray("groups", Namespace = ns)]
        [System.Xml.Serialization.XmlArrayItem("add", Type = typeof(ActionGroup))]
        public ActionGroupCollection Groups
        {
            get => groups;
            // A null assignment, as from XML with no groups element, becomes an empty collection,
            // so Groups is never null.
            set => groups = value ?? new ActionGroupCollection();
        }

        [System.Xml.Serialization.XmlIgnore]
        public MyApprovalsRequestsSettings MyApprovalsRequestsSettings
        {
            // Created on first read, so callers such as ToDto and FromDto always get an instance.
            get => myApprovalsRequestsSettings ?? (myApprovalsRequestsSettings = new MyApprovalsRequestsSettings());
            set => myApprovalsRequestsSettings = value;
        }

        [System.Xml.Serialization.XmlArray("actions", Namespace = ns)]
        [System.Xml.Serialization.XmlArrayItem("add")]
        public ActionHolder[] ActionsInternal
        {
            // Converts the collection to holder objects when writing XML and rebuilds it from them
            // when reading.
            get => actions.ToActionHolders();
            set => actions.RestoreFromActionHolders(value);
        }

        [System.Xml.Serialization.XmlElement("myApprovalsRequestsSettings", Namespace = ns)]
        public MyApprovalsRequestsSettings MyApprovalsRequestsSettingsInternal
        {
            // Returns the raw field, which stays null until something creates it; XmlSerializer
            // then writes no element for it.
            get => myApprovalsRequestsSettings;
            set => myApprovalsRequestsSettings = value;
        }

        /// <summary>
        /// Groups map one to one into the DTO array. Actions whose ToDto returns null are left out,
        /// so the DTO action array can be shorter than Actions.
        /// </summary>
        public ActionsSettingsDto ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
        {
            var groupDtoList = new ActionGroupDto[Groups.Count];
            for (var i = 0; i < Groups.Count; i = i + 1)
            {
                groupDtoList[i] = Groups.GetItem(i).ToDto(customCommandsInfo, options);
            }

            var actionsDto = new List<ActionDtoBase>(Actions.Count);
            for (var i = 0; i < Actions.Count; i = i + 1)
            {
                var actionDto = Actions.GetItem(i).ToDto(customCommandsInfo, options);

                if (actionDto != null)
                {
                    actionsDto.Add(actionDto);
                }
            }

            return new ActionsSettingsDto
            {
                Actions = actionsDto.ToArray(),
                Groups = groupDtoList,
                ApprovalsSettings = MyApprovalsRequestsSettings.ToDto(),
            };
        }

        public void FromDto(ActionsSettingsDto dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
        {
            // Every existing action, global and grouped, is indexed by Id before anything is
            // cleared, because FromActionsDto clears Actions and Groups.Clear drops the groups.
            // The dictionary keeps those instances for reuse. A repeated Id throws
            // ArgumentException here or at the Add below.
            var allActions = Actions.Cast<ActionBase>().ToDictionary(
                action => action.Id);

            foreach (ActionGroup group in Groups)
            {
                foreach (ActionBase action in group.Actions)
                {
                    allActions.Add(action.Id, action);
                }
            }

            // Set global actions.
            if (dto.Actions != null)
            {
                FromActionsDto(Actions, dto.Actions, allActions, customCommandsInfo);
            }

            if (dto.Groups != null)
            {
                // Groups are recreated from the DTO rather than matched. Each new group takes only
                // Enabled, DisplayName and its actions from the group DTO.
                Groups.Clear();

                foreach (var groupDto in dto.Groups)
                {
                    var group = ActionGroupCollection.Create();
                    group.Enabled = groupDto.Enabled;
                    group.DisplayName = groupDto.DisplayName;

                    FromActionsDto(group.Actions, groupDto.Actions, allActions, customCommandsInfo);

                    Groups.Add(group);
                }
            }

            if (dto.ApprovalsSettings != null)
            {
                MyApprovalsRequestsSettings.FromDto(dto.ApprovalsSettings);
            }
        }

        /// <summary>
        /// Replaces the contents of admActions with one action per DTO, in DTO order. An action
        /// whose Id is known is reused; otherwise a new one is created from the DTO's Type; then
        /// the DTO values are applied with FromDto. For example, a DTO whose Id matches an action
        /// formerly in a group reuses that instance even when it now sits in the global list.
        /// </summary>
        private static void FromActionsDto(
            ActionCollection admActions,
            ActionDtoBase[] actionsDto,
            Dictionary<string, ActionBase> allActions,
            Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
        {
            admActions.Clear();

            foreach (var dto in actionsDto)
            {
                ActionBase action;
                try
                {
                    if ((dto.Id == null || !allActions.TryGetValue(dto.Id, out action)))
                    {
                        action = ActionCollection.Create(dto.Type);
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Custom command with non-existing type.
                    action = null;
                }

                // Covers both a Create that threw and one that returned null; the actions added
                // before this point stay in the target collection.
                if (action == null)
                {
                    throw new NotSupportedException();
                }

                action.FromDto(dto, customCommandsInfo);
                admActions.Add(action);
            }
        }

        /// <summary>
        /// Adds this configuration settings container direct children containers to the list.
        /// </summary>
        /// <param name="children">
        /// The list to which the direct children containers should be added.
        /// </param>
        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            if (children == null)
            {
                throw new ArgumentNullException(nameof(children));
            }

            // Base children are added first, then actions and groups; the approval settings are
            // not added as a child.
            base.AddChildContainers(children);
            children.Add(actions);
            children.Add(groups);
        }

        private ActionCollection actions = new ActionCollection();
        private ActionGroupCollection groups = new ActionGroupCollection();
        private MyApprovalsRequestsSettings myApprovalsRequestsSettings;

        private const string ns = "http://daldalio.com/adaxes";
    }
}
