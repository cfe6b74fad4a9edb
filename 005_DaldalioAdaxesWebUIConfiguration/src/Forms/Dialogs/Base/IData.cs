namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.Base
{
    /// <summary>
    /// The data a <see cref="GenericExecutorForm{TData}"/> collects and hands to its accept step.
    /// </summary>
    internal interface IData
    {
    }
}
