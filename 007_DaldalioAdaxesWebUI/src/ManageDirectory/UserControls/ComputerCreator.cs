/*
 * Form for creating a computer object. It supplies its form view and title element to the creator
 * base, and its presenter is a ComputerCreatorPresenter. It also reports whether the pre-Windows
 * 2000 option is checked by searching the form's sections for the computer-options editor.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    using System.Web.UI.HtmlControls;

    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
    using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

    /// <summary>
    /// UI provides ComputerCreator control.
    /// </summary>
    /// <devdoc>
    /// Class is UI provides ComputerCreator control.
    /// </devdoc>
    public class ComputerCreator : DirectoryObjectCreator, IComputerCreator
    {
        protected HtmlGenericControl TitleCtrl;
        protected DirectoryObjectFormView FV;

        /// <summary>
        /// Gets a value on whether Computer is pre-windows computer or not.
        /// </summary>
        /// <value>
        /// <c>True</c> if this computer is pre window 2000 computer.
        /// </value>
        public bool IsPreWindows2000ComputerChecked
        {
            get
            {
                // Walks every section and every editor in order and returns the checkbox state of
                // the first CreateComputerOptionsPropertyEditor found; any later ones are ignored.
                foreach (DirectoryObjectFormViewPropertiesSection section in this.FormView.GetAllSections())
                {
                    foreach (PropertyEditor propertyEditor in section.Editors)
                    {
                        CreateComputerOptionsPropertyEditor createComputerOptions = propertyEditor as CreateComputerOptionsPropertyEditor;
                        if (createComputerOptions != null)
                        {
                            return createComputerOptions.IsPreWindows2000ComputerCheckBoxChecked;
                        }
                    }
                }

                // Returns false when no section holds that editor, for instance when the form is
                // configured without it.
                return false;
            }
        }

        protected override IPresenter CreatePresenter()
        {
            return new ComputerCreatorPresenter(this);
        }

        protected override DirectoryObjectFormView FormView
        {
            get
            {
                return this.FV;
            }
        }

        protected override HtmlGenericControl TitleControl
        {
            get
            {
                return this.TitleCtrl;
            }
        }
    }
}
