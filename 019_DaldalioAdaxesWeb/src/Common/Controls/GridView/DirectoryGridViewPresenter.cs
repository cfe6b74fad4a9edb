namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    using Daldalio.Adaxes.Web.Resources;

    using AccessControl = Daldalio.Adaxes.Interop.Adsi.AccessControl;
    using ADS = Daldalio.Adaxes.Adsi;

    /// <summary>
    /// Represents directory grid view presenter that makes possible loading directory object data.
    /// </summary>
    public class DirectoryGridViewPresenter : DirectoryGridViewBasePresenter
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DirectoryGridViewPresenter"/> class.
        /// </summary>
        /// <param name="view">Associated view.</param>
        public DirectoryGridViewPresenter(IDirectoryGridView view)
            : base(view)
        {
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Creates <see cref="T:Operation"/> which loads grid view data.
        /// </summary>
        /// <returns>Prepared operation.</returns>
        protected override LoadGridViewDataOperation CreateLoadDataOperation()
        {
            // The status passes false together with the loading text; what the flag controls is
            // decided by PendingOperationStatus.
            var operation = new LoadDirectoryGridViewDataOperation(new PendingOperationStatus(false, Strings.Loading));
            return operation;
        }
        #endregion
    }
}
