/*
 * Ties the page's enabled state to a configuration element that each subclass supplies, and adds
 * one stylesheet to the CSS list that PageBase collects during OnInit; when Enabled is false,
 * PageBase.OnLoad redirects the request or answers with 404.
 */
namespace Daldalio.Adaxes.Web.UI.Common.Pages
{
    using System;
    using System.Collections.Generic;
    using Daldalio.Adaxes.Web.Configuration;

    /// <summary>
    /// Base class for pages that show my objects.
    /// </summary>
    public abstract class MyObjectsPage : PageBase
    {
        public abstract ComponentElement CurrentPageComponentConfigElement { get; }

        protected override bool IsPageComponentEnabled
        {
            get { return this.CurrentPageComponentConfigElement.Enabled; }
        }

        protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }

            // The base call runs first, so ancestor stylesheets come before Skeleton.Master.css.
            base.BuildRequiredCssFilesCollection(files);
            files.Add("Skeleton.Master.css");
        }
    }
}
