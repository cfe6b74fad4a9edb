namespace Daldalio.Adaxes.WinForms.Common.MVP
{
    /// <summary>
    /// A WinForms view driven by a presenter over the given model.
    /// </summary>
    public interface IWinView<TPresenter, TModel>
        where TPresenter : PresenterBase<TModel>
        where TModel : IWinModel
    {
        void Init(TPresenter presenterInit);

        bool IsValid();

        void ShowError();
    }
}
