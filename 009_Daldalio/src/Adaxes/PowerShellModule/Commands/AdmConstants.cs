namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Nouns of the cmdlets whose attributes name them through constants.
    /// </summary>
    internal static class AdmConstants
    {
        public const string AdmComputerNoun = "AdmComputer";
        public const string AdmGroupNoun = "AdmGroup";
        public const string AdmGroupMemberNoun = "AdmGroupMember";
        public const string AdmObjectNoun = "AdmObject";
        public const string AdmOrganizationalUnitNoun = "AdmOrganizationalUnit";
    }
}
