/*
 * A business-rule configuration object with an assigned flag, always created with its fixed type
 * name and type code.
 */
using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration
{
	public class BusinessRuleConfigObjectDto : ConfigObjectDtoBase
	{
		public bool Assigned { get; set; }

		public BusinessRuleConfigObjectDto(Guid guid, string dn) :
			base(guid, dn, "adm-BusinessRule", Directory.DirectoryObjectTypeCode.BusinessRule)
		{
		}
	}
}
