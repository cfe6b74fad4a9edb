/*
 * Represents a named group of web interface actions that can be turned on or off. It is written to
 * XML with its actions kept in order and can be converted to a DTO. The actions live in an
 * ActionCollection. XML serialization skips the Actions property and goes through ActionsInternal,
 * which wraps the actions in ActionHolder objects. The collection itself is registered as this
 * group's child container.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.Utils
{
	// ActionGroup
	public class ActionGroup : ConfigurationSettingsContainer
	{
		[XmlAttribute("enabled")]
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		[XmlAttribute("displayName")]
		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}

		[XmlIgnore]
		public ActionCollection Actions
		{
			get { return actions; }
		}

		[XmlArray("actions", Namespace = "http://daldalio.com/adaxes"), XmlArrayItem("add")]
		public ActionHolder[] ActionsInternal
		{
			// Each read builds a new array of holders, so changing that array does not change the
			// group. Assigning an array replaces all current actions.
			get { return actions.ToActionHolders(); }
			set { actions.RestoreFromActionHolders(value); }
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			System.ArgumentNullException.ThrowIfNull(children);

			base.AddChildContainers(children);

			// Only the collection is added here; the collection then adds each of its actions when
			// asked for its own children.
			children.Add(actions);
		}

		public ActionGroupDto ToDto(Dictionary<System.Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			var actionDtos = new List<ActionDtoBase>(this.Actions.Count);
			for (int i = 0; i < this.Actions.Count; ++i)
			{
				var actionDto = this.Actions.GetItem(i).ToDto(customCommandsInfo, options);
				// Actions whose ToDto returns null are left out, so the DTO may list fewer actions
				// than Count.
				if (actionDto != null)
					actionDtos.Add(actionDto);
			}

			var groupDto = new ActionGroupDto
				{
					Enabled = Enabled,
					DisplayName = DisplayName,
					Actions = actionDtos.ToArray(),
				};

			return groupDto;
		}

		private bool enabled;
		private string displayName;
		private readonly ActionCollection actions = new ActionCollection();
	}
}
