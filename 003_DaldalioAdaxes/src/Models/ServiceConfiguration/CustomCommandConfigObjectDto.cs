/*
 * A custom-command configuration object that carries an icon index and is always created with its
 * fixed type name and code.
 */
using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration
{
	public class CustomCommandConfigObjectDto : ConfigObjectDtoBase
	{
		public int IconIndex { get; set; }

		public CustomCommandConfigObjectDto(Guid guid, string dn) :
			base(guid, dn, "adm-CustomCommand", Directory.DirectoryObjectTypeCode.CustomCommand)
		{
		}
	}
}
