/*
 * Base for pages built on SkeletonPage that adds SkeletonPage.css to the stylesheets its bases
 * request and, after the base load, calls Load on a presenter that views the page itself.
 */
namespace Daldalio.Adaxes.Web.UI.Core
{
    using System;
    using System.Collections.Generic;

    public abstract class MyObjectsPage 
        : SkeletonPage
    {
        private SkeletonPresenter<ISkeletonView> presenter;



        /// <summary>
        /// Created on first read and reused for the rest of the page's life; the page passes itself
        /// as the ISkeletonView.
        /// </summary>
        protected SkeletonPresenter<ISkeletonView> Presenter
        {
            get
            {
                if (presenter == null)
                {
                    presenter = new SkeletonPresenter<ISkeletonView>(this);
                }

                return presenter;
            }
        }



        protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }

            base.BuildRequiredCssFilesCollection(files);

            files.Add("SkeletonPage.css");
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Presenter.Load();
        }
    }
}
