namespace Daldalio.Adaxes.Web.UI.Core
{
    using System;
    using System.Web;
    using System.Web.UI;
    using Resources;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Directory;
    using Daldalio.Adaxes.Web.ManageDirectory;
    using Daldalio.Adaxes.Adsi;

    /// <summary>
    /// Provides basic functionality for visualization of directory object.
    /// </summary>
    public abstract class DirectoryObjectPage
        : SkeletonPage, IDirectoryObjectPage
    {
        private DirectoryObjectContext currentObjectContext = null;
        private Control mainControl;



        protected DirectoryObjectPage()
        {
        }



        /// <summary>
        /// Adds to a specified collection properties, that should be loaded from directory
        /// to correctly display (initialize fields) base information about directory object.
        /// </summary>
        /// <param name="propertiesToLoad">The collection of properties to load.</param>
        public abstract void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad);

        protected abstract string DefaultControlPath { get; }



        protected abstract void AddObjectControl(Control objectControl);

        protected abstract void InitMainControl(Control control);

        protected abstract void ValidateMainControl(Control control);



        /// <summary>
        /// Gets the path to the current object.
        /// The method returns the relative path if the query string 
        /// contains 'path' parameter, or the absolute (Adaxes) path if the parameter
        /// is 'guid'.
        /// </summary>
        public string CurrentObjectPath
        {
            get
            {
                // A guid takes priority over path; a guid that is not valid throws FormatException
                // from the Guid constructor.
                if (!string.IsNullOrEmpty(Request.QueryString["guid"]))
                {
                    return new AdsPath(
                        "Adaxes",
                        null,
                        new Guid(Request.QueryString["guid"])).ToString();
                }
                return Request.QueryString["path"];
            }
        }

        public DirectoryObjectContext CurrentObjectContext
        {
            get { return currentObjectContext; }

            set { currentObjectContext = value; }
        }

        public void LoadMainControl(string controlPath)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(controlPath, "controlPath");

            try
            {
                mainControl = LoadControl(controlPath);
                ValidateMainControl(mainControl);
            }
            catch (HttpException e)
            {
                string message = ExceptionHelper.FormatMessage(
                    Strings.ErrorControlNotLoadedTemplate, controlPath);

                HttpException error = new HttpException(message, e);

                throw error;
            }

            // Init and add happen only after validation succeeds, so a control that fails
            // validation is never added to the page.
            InitMainControl(mainControl);

            AddObjectControl(mainControl);
        }

        /// <summary>
        /// The default control is neither validated nor kept in MainControl, which stays null here.
        /// </summary>
        public void LoadMainControlForUnknownType()
        {
            Control control = LoadControl(DefaultControlPath);

            InitMainControl(control);

            AddObjectControl(control);
        }

        /// <summary>
        /// This control is neither initialised nor kept in MainControl.
        /// </summary>
        public void LoadMainControlForNonExistentObject()
        {
            Control control = LoadControl("~/UserControls/ManageDirectory/NonExistentObjectControl.ascx");

            AddObjectControl(control);
        }

        public Control MainControl
        {
            get { return mainControl; }
        }
	}
}
