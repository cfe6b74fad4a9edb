/*
 * Holds the ordered list of operation groups for XML serialization and converts it to and from
 * OperationsDisplayDataDto, handing each group to OperationGroup.ToDto or FromDto. Null groups are
 * skipped in both directions.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	public class OperationsDisplayData
	{
		private OperationGroup[] groups = Array.Empty<OperationGroup>();

		[XmlArray("groups", Namespace = "http://daldalio.com/adaxes")]
		[XmlArrayItem("add", typeof(OperationGroup))]
		public OperationGroup[] Groups
		{
			get => groups;
			// A null assignment becomes an empty array, so Groups is never null.
			set => groups = value ?? Array.Empty<OperationGroup>();
		}

		public OperationsDisplayDataDto ToDto()
		{
			var groups = new List<OperationGroupDto>();
			if (Groups != null)
			{
				foreach (var group in Groups)
				{
					if (group != null)
						groups.Add(group.ToDto());
				}
			}
			return new OperationsDisplayDataDto
			{
				Groups = groups.ToArray()
			};
		}

		public void FromDto(OperationsDisplayDataDto dto)
		{
			var groups = new List<OperationGroup>();
			if (dto.Groups != null)
			{
				foreach (var groupDto in dto.Groups)
				{
					if (groupDto != null)
					{
						var group = new OperationGroup();
						group.FromDto(groupDto);
						groups.Add(group);
					}
				}
			}
			// Replaces the whole list rather than merging with the groups already held.
			Groups = groups.ToArray();
		}
	}
}
