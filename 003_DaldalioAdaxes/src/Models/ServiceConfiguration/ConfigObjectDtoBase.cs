/*
 * Shared base for configuration-object DTOs that adds enabled and restore-defaults flags and
 * passes identity, name and type code straight to the directory-object base.
 */
using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration
{
	public abstract class ConfigObjectDtoBase : Directory.DirectoryObjectDto
	{
		public bool Enabled { get; set; }

		public bool CanRestoreDefaults { get; set; }

		protected ConfigObjectDtoBase(
			Guid guid, string dn, string objectType,
			Directory.DirectoryObjectTypeCode objectTypeCode)
			: base(guid, dn, objectType, objectTypeCode)
		{
		}
	}
}
