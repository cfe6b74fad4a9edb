/*
 * Holds a named, titled group of operation references that XML serialization reads and writes, and
 * converts it to and from OperationGroupDto. ToDto and FromDto both walk the list in order, skip
 * null entries and build a new array, so a round trip drops nulls but keeps order and duplicates.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	public class OperationGroup
	{
		private string name;

		private string title;

		private OperationRef[] operations = Array.Empty<OperationRef>();

		[XmlAttribute("name")]
		public string Name
		{
			get => name;
			set => name = value;
		}

		[XmlAttribute("title")]
		public string Title
		{
			get => title;
			set => title = value;
		}

		[XmlArray("operations", Namespace = "http://daldalio.com/adaxes")]
		[XmlArrayItem("add", typeof(OperationRef))]
		public OperationRef[] Operations
		{
			get => operations;
			// A null assignment, including one from the serializer, becomes an empty array, so
			// Operations is never null.
			set => operations = value ?? Array.Empty<OperationRef>();
		}

		public OperationGroupDto ToDto()
		{
			var operations = new List<OperationRefDto>();
			if (this.Operations != null)
			{
				foreach (var operation in this.Operations)
				{
					if (operation != null)
						operations.Add(operation.ToDto());
				}
			}
			return new OperationGroupDto
			{
				Name = Name,
				Title = Title,
				Operations = operations.ToArray()
			};
		}

		public void FromDto(OperationGroupDto dto)
		{
			Name = dto.Name;
			Title = dto.Title;

			var operations = new List<OperationRef>();
			if (dto.Operations != null)
			{
				foreach (var opDto in dto.Operations)
				{
					if (opDto != null)
					{
						var operation = new OperationRef();
						operation.FromDto(opDto);
						operations.Add(operation);
					}
				}
			}
			Operations = operations.ToArray();
		}
	}
}
