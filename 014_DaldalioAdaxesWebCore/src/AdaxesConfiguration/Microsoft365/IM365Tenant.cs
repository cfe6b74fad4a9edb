/*
 * Represents a Microsoft 365 tenant as a directory object with a read-only id, an editable name
 * and a summary of all its licenses.
 */
using System;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365
{
	public interface IM365Tenant : IDirectoryObject
	{
		Guid TenantId { get;  }
		string TenantName { get; set; }

		M365LicensesInfoDto GetAllLicensesInfo();
	}
}
