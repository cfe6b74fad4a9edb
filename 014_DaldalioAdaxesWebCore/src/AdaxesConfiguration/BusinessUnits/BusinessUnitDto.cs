namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits
{
    /// <summary>
    /// Contains transfer information about Business Unit.
    /// </summary>
    public class BusinessUnitDto : Common.Dto.DirectoryObjectDto
    {
        /// <summary>
        /// Gets or sets the column settings.
        /// </summary>
        public BusinessUnitColumnsDto? Columns { get; set; }
        
        /// <summary>
        /// Creates a new instance of the <see cref="BusinessUnitDto"/> class.
        /// </summary>
        public BusinessUnitDto(
            Guid guid,
            string dn
        )
            : base(guid, dn, "adm-BusinessUnit", Common.DirectoryObjectTypeCode.BusinessUnit)
        {
        }
    }
}
