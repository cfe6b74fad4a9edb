/*
 * Holds the configuration of a web interface action for viewing and modifying an object's
 * properties. It stores the base target selection, an object type string as an XML attribute, and
 * a form customization as an element. ToDto copies all three into ModifyObjectActionDto, and
 * FromDto reads them back. AddChildContainers registers the form customization with the base
 * class.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using ActionType = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.ActionType;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
    /// <summary>
    /// Action that allows view/modify properties of an object.
    /// </summary>
    public class ModifyObjectAction : TargetObjectAction
    {
		/// <summary>
		/// Declaring the full constructor removes the implicit one, and XmlSerializer needs a
		/// public parameterless constructor to create the action while reading XML.
		/// </summary>
		public ModifyObjectAction() {}
		public ModifyObjectAction(Guid id, string displayName, string description, string confirmation, bool enabled, string objectType)
			: base(id, displayName, description, confirmation, enabled)
		{
			this.objectType = objectType;
		}

        /// <summary>
        /// Gets or sets the type of the object.
        /// </summary>
        /// <value>The type of the object.</value>
        [XmlAttribute("objectType")]
        public string ObjectType
        {
            get { return objectType; }
            set { objectType = value; }
        }

        [XmlIgnore]
        public FormCustomization FormCustomization { get { return formCustomization; } }

        [XmlElement("formCustomization", Namespace = AdaxesXml.NamespaceUri)]
        public FormCustomization FormCustomizationInternal
        {
            get { return formCustomization; }
            // Null becomes an empty customization, so ToDto and the unconditional Add in
            // AddChildContainers never see null.
            set { formCustomization = value ?? new FormCustomization(); }
        }

		[XmlIgnore]
		public override ActionType ActionType
		{
			get { return Models.WebApp.WebInterfaceConfiguration.Actions.ActionType.Modify; }
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			var dto = new ModifyObjectActionDto();
			FillDtoCore(dto, options);

			dto.ObjectSelection = TargetObjectSelection.ToDto(options);
			dto.ObjectType = ObjectType;
			dto.FormCustomization = FormCustomization.ToDto(options);

			return dto;
		}

		public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			base.FromDto(dto, customCommandsInfo);
			var modifyObjectActionDto = (ModifyObjectActionDto) dto;
			// The object type is copied even when null, but a null form customization keeps the
			// current one. So a DTO with neither value clears the type but keeps the form.
			this.ObjectType = modifyObjectActionDto.ObjectType;
			if (modifyObjectActionDto.FormCustomization != null)
			{
				FormCustomization.FromDto(modifyObjectActionDto.FormCustomization);
			}
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null) throw new ArgumentNullException("children");
			base.AddChildContainers(children);

			children.Add(formCustomization);
		}

		private string objectType;

		private FormCustomization formCustomization = new FormCustomization();

	}
}
