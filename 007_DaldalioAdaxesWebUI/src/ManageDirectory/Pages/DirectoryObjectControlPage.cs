using System;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Pages
{
    /// <summary>
    /// Serves as base class for pages which display a <see cref="Control"/>.
    /// </summary>
    public abstract class DirectoryObjectControlPage : DirectoryObjectPage, IDirectoryObjectControlPage
    {
        private Control mainControl;

        #region IDirectoryObjectControlPage members

		protected abstract void SetMainControl(Control objectControl);

        /// <summary>
        /// Casts both ways. Reading throws InvalidCastException if the stored control does not
        /// implement IDirectoryObjectControl.
        /// </summary>
        IDirectoryObjectControl IDirectoryObjectControlPage.MainControl
        {
            get
            {
                return (IDirectoryObjectControl)MainControl;
            }
            set
            {
                MainControl = (Control)value;
            }
        }

        #endregion // IDirectoryObjectControlPage members

        /// <summary>
        /// This base page is always enabled; derived pages override this to check their own
        /// setting.
        /// </summary>
        protected override bool IsPageComponentEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="Control"/> which displays the object control UI.
        /// </summary>
        /// <remarks>
        /// The control should implement <see cref="IDirectoryObjectControl"/>.
        /// </remarks>
        /// <exception cref="ArgumentNullException">Specified value is <see langword="null"/></exception>
        protected Control MainControl
        {
            get
            {
                return mainControl;
            }
            // Null throws before anything is stored. SetMainControl runs on every assignment, so
            // the derived page places the control each time it changes.
            private set
            {
                if (value == null)
                { 
					throw new ArgumentNullException("value");
				}

				mainControl = value;
                SetMainControl(mainControl);
            }
        }

    }
}
