/*
 * Holds one piece of dialog state, whether the OK button is enabled, kept in a private field and
 * read and written through OkButtonEnabled as the IViewModel member.
 */
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.BrowseContainer
{
    internal class ViewModel : IViewModel, IWinModel
    {
        private bool okButtonEnabled;
        #region IViewModel Members

        public bool OkButtonEnabled
        {
            get
            {
                return this.okButtonEnabled;
            }
            set
            {
                this.okButtonEnabled = value;
            }
        }

        #endregion
    }
}
