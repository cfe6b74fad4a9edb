/*
 * Extra data for an M365 licenses property. It wraps one licenses info DTO that is declared
 * non-nullable but starts null.
 */
namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;
    using Models.Directory;

    [Serializable]
    public class M365LicensesExtraDataDto : PropertyExtraDataDto
    {
        public new const string TypeName = "M365LicensesExtraData";

        public M365LicensesInfoDto LicensesInfo { get; set; } = null!;
    }
}
