/*
 * Represents a report as a directory object with enable and restore-defaults flags.
 */
using Daldalio.Adaxes.Models.Directory;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.Reports
{
	[SuppressMessage("Design", "CA1056: URI - properties are not to be strings", Justification = "Allow client to use relative URLs")]
	public class ReportDto : DirectoryObjectDto
	{
		public bool Enabled { get; set; }
		public bool CanRestoreDefaults { get; set; }
		/// <summary>
		/// Both constructors fix the object class to adm-Report; this one takes no guid or dn.
		/// </summary>
		public ReportDto()
			: base("adm-Report", DirectoryObjectTypeCode.Report)
		{}

		public ReportDto(Guid guid, string dn)
			: base(guid, dn, "adm-Report", DirectoryObjectTypeCode.Report)
		{
		}
	}
}
