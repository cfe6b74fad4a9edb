/*
 * Extra data for the UnicodePwd property, carrying an optional array of password requirements.
 */
namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;
    using Models.Directory.Password;

    [Serializable]
    public class UnicodePwdExtraDataDto : PropertyExtraDataDto
    {
        public new const string TypeName = "UnicodePwdData";

        public PasswordRequirementDto[]? Requirements { get; set; }
    }
}
