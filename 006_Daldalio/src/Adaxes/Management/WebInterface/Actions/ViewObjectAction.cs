/*
 * Describes a web interface action that views a target object of a given object type, with its
 * view settings held in a ViewCustomization. ObjectType is written as an XML attribute and the
 * customization as a child element. The class converts to and from a DTO and lists the
 * customization as a child container.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	// ViewObjectAction
	public class ViewObjectAction : TargetObjectAction
	{
		public ViewObjectAction()
		{
		}

		public ViewObjectAction(Guid id, string displayName, string description, string confirmation, bool enabled)
			: base(id, displayName, description, confirmation, enabled)
		{
		}

		[XmlAttribute("objectType")]
		public string ObjectType
		{
			get { return objectType; }
			set { objectType = value; }
		}

		[XmlIgnore]
		public ViewCustomization ViewCustomization
		{
			get
			{
				return viewCustomization;
			}
		}

		[XmlElement("viewCustomization", Namespace = "http://daldalio.example/adaxes")]
		public ViewCustomization ViewCustomizationInternal
		{
			get
			{
				return viewCustomization;
			}
			set
			{
				// A null or missing element still leaves a usable instance, so ViewCustomization
				// is not null after deserialization.
				viewCustomization = value ?? new ViewCustomization();
			}
		}

		[XmlIgnore]
		public override ActionType ActionType
		{
			get { return ActionType.View; }
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			var dto = new ViewObjectActionDto();
			FillDtoCore(dto, options);

			dto.ObjectSelection = TargetObjectSelection.ToDto(options);
			dto.ObjectType = ObjectType;
			dto.ViewCustomization = ViewCustomization?.ToDto(options);
			
			return dto;
		}

		public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			base.FromDto(dto, customCommandsInfo);

			// The cast throws InvalidCastException if dto belongs to another action type.
			var currentDto = (ViewObjectActionDto)dto;

			// ObjectType is overwritten even when the DTO's value is null. The customization is
			// updated in place only when the DTO carries one; otherwise the current settings stay.
			ObjectType = currentDto.ObjectType;
			if (currentDto.ViewCustomization != null)
			{
				ViewCustomization.FromDto(currentDto.ViewCustomization);
			}
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);

			// The customization is listed after the base class's children.
			children.Add(viewCustomization);
		}

		private string objectType;
		private ViewCustomization viewCustomization = new ViewCustomization();
	}
}
