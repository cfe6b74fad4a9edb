/*
 * Identifies one operation by its OperationType and an optional custom command ID, stores both in
 * XML through integer and string shadow properties, and copies them to and from OperationRefDto.
 */
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using System.Xml.Serialization;
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	public class OperationRef
	{
		private OperationType operationType;

		[XmlIgnore]
		public OperationType OperationType
		{
			get => operationType;
			set => operationType = value;
		}

		[XmlElement("operationType", Namespace = "http://daldalio.com/adaxes")]
		public int OperationTypeInternal
		{
			get => (int)operationType;
			set => operationType = (OperationType)value;
		}

		private Guid? customCommandId;

		[XmlIgnore]
		public Guid? CustomCommandId
		{
			get => customCommandId;
			set => customCommandId = value;
		}

		[XmlAttribute("customCommandId")]
		public string CustomCommandIdInternal
		{
			get
			{
				if (!customCommandId.HasValue)
				{
					return null;
				}
				// Uses the default Guid format of 32 hex digits with hyphens.
				return customCommandId.ToString();
			}
			set
			{
				// An empty or unparsable attribute clears the ID instead of throwing; for example,
				// "abc" yields null.
				if (string.IsNullOrEmpty(value) || !Guid.TryParse(value, out Guid newCommandId))
				{
					customCommandId = null;
				}
				else
				{
					customCommandId = newCommandId;
				}
			}
		}

		public OperationRefDto ToDto()
		{
			return new OperationRefDto
			{
				OperationType = OperationType,
				CustomCommandId = CustomCommandId
			};
		}

		public void FromDto(OperationRefDto dto)
		{
			this.OperationType = dto.OperationType;
			this.CustomCommandId = dto.CustomCommandId;
		}
	}
}
