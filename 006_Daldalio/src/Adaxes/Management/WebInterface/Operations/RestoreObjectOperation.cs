/*
 * Holds restore-deleted-object settings, converts them together with the base fields to and from
 * RestoreObjectOperationDto, and reports them as a child settings container. Parameters creates a
 * default object on first read, while RestoreObjectSettingsInternal exposes the raw field, so the
 * XML holds the element only once settings exist.
 */
using Daldalio.Adaxes.Management.WebInterface.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	[XmlRoot(ElementName="restoreDeletedObject", Namespace="http://daldalio.com/adaxes")]
	public class RestoreObjectOperation: OperationBase
	{
		private RestoreObjectSettings parameters;

		[XmlIgnore]
		public RestoreObjectSettings Parameters
		{
			get => parameters ?? (parameters = new RestoreObjectSettings());
			set => parameters = value;
		}

		[XmlElement("parameters", Namespace = "http://daldalio.com/adaxes")]
		public RestoreObjectSettings RestoreObjectSettingsInternal
		{
			get => parameters;
			set => parameters = value;
		}

		public override OperationType OperationType =>
			OperationType.RestoreDeletedObject;

		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
		{
			var dto = new RestoreObjectOperationDto();
			FillDtoCore(dto);
			// Reading Parameters creates and stores default settings if none exist, and these are
			// then converted with the caller's options.
			dto.Parameters = Parameters == null
				? new RestoreObjectSettingsDto
				{
					AlwaysUseOriginalName = false,
					AlwaysRestoreToLastKnownLocation = false,
					LocationSelection = new LocationSelectionDto
					{
						ColumnsSettings = new ColumnsCustomizationDto()
					}
				}
				: Parameters.ToDto(options);
			return dto;
		}

		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);
			var operationDto = (RestoreObjectOperationDto)dto;
			if (operationDto.Parameters != null)
			{
				Parameters.FromDto(operationDto.Parameters);
			}
		}

		protected override void AddChildContainers(IList<Daldalio.Adaxes.Management.WebInterface.Common.ConfigurationSettingsContainer> children)
		{
			// The list is checked before the base call, so a null list fails without anything
			// being added.
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);
			// Appended after the base containers. Reading Parameters here also creates default
			// settings if none exist.
			children.Add(Parameters);
		}
	}
}
