namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents the handler of CannotChangePassword. The service exposes the user's Change
    /// Password deny entries as the Boolean virtual attribute adm-CanNotChangePassword.
    /// </summary>
    internal class CanNotChangePasswordPropertyValueProcessor : BooleanPropertyValueProcessor
    {
        public CanNotChangePasswordPropertyValueProcessor()
            : base("adm-CanNotChangePassword")
        { }
    }
}
