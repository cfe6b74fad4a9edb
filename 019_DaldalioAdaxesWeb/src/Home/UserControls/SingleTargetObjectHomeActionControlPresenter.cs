/*
 * Base presenter for home actions that work on a single target object, keeping that object in the
 * query string under "path". The page calls LoadQueryStringState and SaveQueryStringState once
 * InitView has registered the presenter. Loading adds the path from the query string to the
 * selection, and saving writes the first selected path back while the view is visible. Both skip
 * asynchronous navigation. After a selection, TargetObjectsAreSelected updates visibility and
 * redirects to the page's URL. SetChildControlsVisibility shows the selector only while nothing is
 * selected, and subclasses extend it.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    public abstract class SingleTargetObjectHomeActionControlPresenter<T>
        : TargetObjectHomeActionControlPresenter<T>, IQueryStringStateClient
        where T : ITargetObjectHomeActionControl
    {
        protected SingleTargetObjectHomeActionControlPresenter(T view)
            : base(view)
        {
        }

        public string QueryStringControlKey
        {
            get { return null; }
        }

        public void LoadQueryStringState(NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            // During asynchronous navigation the query string is neither read nor written.
            if (!forAsyncNavigating)
            {
                AdsPath objectPath = QueryStringUtils.GetAdsPathParameter(state, View.Context);

                if (objectPath != null)
                {
                    // Added only when the parameter resolves to a non-null AdsPath; it is stored
                    // in its string form.
                    SelectedTargetObjectPaths.Add(objectPath.ToString());
                }
            }
        }

        public void SaveQueryStringState(NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            if (!forAsyncNavigating)
            {
                if (View.Visible)
                {
                    if (SelectedTargetObjectPaths.Count > 0)
                    {
                        // Only the first path is saved; with two selected paths, only element 0
                        // goes into "path".
                        state.Add("path", SelectedTargetObjectPaths[0]);
                    }
                }
            }
        }

        protected override bool RequiredControlState
        {
            get { return false; }
        }

        protected override void InitView()
        {
            base.InitView();

            // Registration is what makes the page call the load and save methods above.
            View.Page.RegisterRequiresQueryStringState(this);

            SetChildControlsVisibility();
        }

        protected override void TargetObjectsAreSelected(IList<string> selectedObjectPaths)
        {
            if (selectedObjectPaths == null)
            {
                throw new ArgumentNullException("selectedObjectPaths");
            }

            base.TargetObjectsAreSelected(selectedObjectPaths);

            SetChildControlsVisibility();

            // The visibility change is applied before the redirect, and Response.Redirect ends the
            // current request.
            View.Context.Response.Redirect(View.Page.Url);
        }

        protected virtual void SetChildControlsVisibility()
        {
            View.SelectTargetObjectControl.Visible = (SelectedTargetObjectPaths.Count == 0);
        }
    }
}
