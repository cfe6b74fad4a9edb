/*
 * Holds what create and modify requests share: property modifications, an obsolete legacy M365
 * block that Properties replaces, and photo bytes.
 */
using System;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations {
	public abstract class ModifyDirectoryObjectOperationParamsBase
	{
		public Daldalio.Adaxes.Models.Directory.DirectoryPropertyModificationDto[] Properties { get; set; }

        [Obsolete("Add modifications to Properties for M365 related properties.")]
		public M365PropertiesModificationLegacyDto M365 { get; set; }

		public byte[] Photo { get; set; }
	}
}
