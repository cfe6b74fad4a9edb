namespace Daldalio.Adaxes.WinForms.Common.MVP
{
    /// <summary>
    /// Marks a class as the model of a WinForms view, so it can stand behind a presenter. It asks
    /// for no members: a model that never notifies of changes is a model too.
    /// </summary>
    public interface IWinModel
    {
    }
}
