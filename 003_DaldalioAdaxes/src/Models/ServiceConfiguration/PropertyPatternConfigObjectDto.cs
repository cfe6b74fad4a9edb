/*
 * A property-pattern configuration object with an assigned flag, always created with its fixed
 * type name and type code.
 */
using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration
{
	public class PropertyPatternConfigObjectDto : ConfigObjectDtoBase
	{
		public bool Assigned { get; set; }

		public PropertyPatternConfigObjectDto(Guid guid, string dn) :
			base(guid, dn, "adm-PropertyPattern", Directory.DirectoryObjectTypeCode.PropertyPattern)
		{
		}
	}
}
