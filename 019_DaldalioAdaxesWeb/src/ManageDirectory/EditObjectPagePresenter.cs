using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Web.Resources;


namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// Provides a presenter for an object edit page.
    /// </summary>
    public class EditObjectPagePresenter : DirectoryObjectPagePresenter<IDirectoryObjectPage>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditObjectPagePresenter"/> class with the specified view.
        /// </summary>
        /// <param name="view">An <see cref="IDirectoryObjectPage"/> instance.</param>
        public EditObjectPagePresenter(IDirectoryObjectPage view) : base(view)
        {
        }


        /// <summary>
        /// Loads the main control of the <see cref="DirectoryObjectPagePresenter{TView}.View"/>.
        /// </summary>
        protected override void LoadMainControl()
        {
            try
            {
                // Reading the object class may go through ADSI when there is no snapshot, which is
                // why COM failures are handled here.
                string objectType = View.CurrentObjectContext.ObjectClass;
                Directory.DirectoryObjectType type = WebConfig.Current.GetObjectType(objectType);
                // An unknown class or a class with no configured editor both fall back to the
                // unknown-type control instead of failing the page.
                if (type == null)
                {
                    View.LoadMainControlForUnknownType();
                    return;
                }

                string controlPath = type.ObjectEditor;


                if (String.IsNullOrEmpty(controlPath))
                {
                    View.LoadMainControlForUnknownType();
                    return;
                }
                View.LoadMainControl(controlPath);

            }
            catch (COMException)
            {
                View.LoadMainControlForUnknownType();
            }

        }
    }
}
