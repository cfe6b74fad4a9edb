/*
 * Represents a report overview as a directory object, with the same Enabled and CanRestoreDefaults
 * flags as a report but its own object class and type code.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.Reports
{
	[SuppressMessage("Design", "CA1056: URI - properties are not to be strings", Justification = "Allow client to use relative URLs")]
    public class ReportOverviewDto : DirectoryObjectDto
    {
        public bool Enabled { get; set; }
        public bool CanRestoreDefaults { get; set; }
        public ReportOverviewDto()
            : base("adm-ReportOverview", DirectoryObjectTypeCode.ReportOverview)
        { }

        /// <summary>
        /// Takes the identity directly, whereas the parameterless form passes none.
        /// </summary>
        public ReportOverviewDto(Guid guid, string dn)
            : base(guid, dn, "adm-ReportOverview", DirectoryObjectTypeCode.ReportOverview)
        {
        }
    }
}
