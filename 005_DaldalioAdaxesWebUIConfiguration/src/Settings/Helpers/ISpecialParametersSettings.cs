namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.Helpers
{
    /// <summary>
    /// Marks the settings of a home page action's own parameters (the mailbox creation and mailbox
    /// move parameters), as opposed to the settings of the action itself.
    /// </summary>
    internal interface ISpecialParametersSettings
    {
    }
}
