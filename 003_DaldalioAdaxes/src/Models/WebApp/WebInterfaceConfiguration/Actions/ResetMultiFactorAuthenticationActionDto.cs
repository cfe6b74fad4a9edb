namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;

/// <summary>
/// Action object to request resetting multi-factor authentication methods.
/// </summary>
public class ResetMultiFactorAuthenticationActionDto : TargetObjectActionDtoBase
{
    /// <inheritdoc />
    public override ActionType Type => ActionType.MultifactorAuthentication;
}
