namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
    using System;
    using System.Globalization;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Directory;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Common.Controls;
    using Daldalio.Adaxes.Web.ManageDirectory;
    using Daldalio.Adaxes.Web.Resources;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// A presenter for pages containing a directory object control.
    /// </summary>
    /// <typeparam name="T">A class implementing <see cref="IDirectoryObjectPage"/>
    /// interface.</typeparam>
    public abstract class DirectoryObjectPagePresenter<T> : AuthenticatedUserPresenter<T>
        where T : IDirectoryObjectPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectPagePresenter{T}"/> class.
        /// </summary>
        /// <param name="view">A view associated with this presenter.</param>
        protected DirectoryObjectPagePresenter(T view)
            : base(view)
        {
            // Binding happens during Init so CurrentObjectInfo and the title are ready before Load
            // runs.
            View.Init += View_Init;
            View.Load += View_Load;
        }

        /// <summary>
        /// Builds the page title.
        /// </summary>
        /// <returns>The page title.</returns>
        protected virtual string BuildPageTitle()
        {
            string title;

            if (View.CurrentObjectInfo == null)
            {
                // When binding failed the title shows the unavailable text instead of an object
                // name.
                title = string.Format(CultureInfo.CurrentCulture, Strings.TitleTemplate, Strings.ObjectUnavailable);
                title = FormattedMessageUtils.EnsureAccuracy(title);
            }
            else
            {
                title = string.Format(CultureInfo.CurrentCulture, Strings.TitleTemplate, View.CurrentObjectInfo.Name);
            }

            return title;
        }

        /// <summary>
        /// Initializes a view.
        /// </summary>
        protected virtual void InitView()
        {
            this.BindToCurrentObject();

            View.Title = this.BuildPageTitle();
        }

        /// <summary>
        /// Performs the loading operations (like fill info message to show to user).
        /// </summary>
        protected virtual void LoadView()
        {
        }

        /// <summary>
        /// Called when an error occurs during the object binding.
        /// </summary>
        /// <param name="exception">The thrown exception.</param>
        protected virtual void OnErrorCurrentObjectBinding(Exception exception)
        {
        }

        /// <summary>
        /// Invokes the actual object binding.
        /// </summary>
        private void BindToCurrentObject()
        {
            AdsPath currentObjectPath;

            try
            {
                currentObjectPath = this.GetCurrentObjectPath();
            }
            catch (Exception ex)
            {
                // A bad path is reported through the same hook as a binding failure and binding is
                // skipped.
                this.OnErrorCurrentObjectBinding(ex);
                return;
            }

            try
            {
                IAdmTop directoryObject;
                try
                {
                    directoryObject = BindToDirectoryObject(currentObjectPath);
                }
                catch (InvalidServerException exceptionOriginal)
                {
                    // If the server in the path is rejected, binding is retried through the
                    // nearest service's host and port; if that also fails the first exception is
                    // rethrown.
                    AdsPath tmpPath;
                    try
                    {
                        string hostPort = NearestService.Backend.GetHostPort();
                        tmpPath = new AdsPath(hostPort, currentObjectPath.Path);
                        directoryObject = BindToDirectoryObject(tmpPath);
                    }
                    catch (Exception)
                    {
                        throw exceptionOriginal;
                    }
                }

                View.CurrentObjectInfo = new BoundDirectoryObjectInfo(directoryObject);
            }
            catch (Exception ex)
            {
                // On any failure CurrentObjectInfo is not set, so the title shows the object as
                // unavailable.
                this.OnErrorCurrentObjectBinding(ex);
            }

        }

        /// <summary>
        /// Gets the path of the desired object (tries to desiinguish the selected manner from the
        /// opened page).
        /// </summary>
        /// <returns>The <see cref="AdsPath"/> object.</returns>
        protected virtual AdsPath GetCurrentObjectPath()
        {
            AdsPath retObjPath;

            // Try to construct an instance of AdsPath from all
            // path information that could be gotten from url.
            try
            {
                // A path parameter takes priority over a guid parameter.
                retObjPath = QueryStringUtils.GetAdsPathParameter(View.Context);
                if (retObjPath != null)
                {
                    return retObjPath;
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(Strings.ErrorObjectNotFoundPathInvalid, ex);
            }

            // Getting the object's path in the alternative way: using object guid
            string objectGuid = View.Context.Request.QueryString["guid"];

            if (!string.IsNullOrEmpty(objectGuid))
            {
                try
                {
                    Guid guid = new Guid(objectGuid);
                    // The guid parameter is turned into a path bound by GUID with no server part.
                    retObjPath = new AdsPath("Adaxes", null, guid);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(Strings.ErrorObjectNotFoundGuidInvalid, ex);
                }
            }
            else
            {
                // Missing both parameters is reported as an invalid path.
                throw new InvalidOperationException(Strings.ErrorObjectNotFoundPathInvalid);
            }

            return retObjPath;

        }

        // Fires when the page is ready to be inited.
        private void View_Init(object sender, EventArgs e)
        {
            this.InitView();
        }

        // Fires when the page is ready to be loaded.
        private void View_Load(object sender, EventArgs e)
        {
            this.LoadView();
        }
    }
}
