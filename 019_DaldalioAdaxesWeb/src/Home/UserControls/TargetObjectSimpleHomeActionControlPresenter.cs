/*
 * Runs a home-page action against the directory objects the user picks. InitView passes the
 * action's confirmation text to the object selection control. When paths come back,
 * TargetObjectsAreSelected binds each one, runs the action on it and collects one OperationResult
 * per path. The results are shown together, and the browser is then sent to the home page.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    /// <summary>
    /// Simple user control presenter that simply executes operation on objects selected.
    /// </summary>
    /// <seealso cref="T:TargetObjectHomeActionControlPresenter"/>
    public class TargetObjectSimpleHomeActionControlPresenter : TargetObjectHomeActionControlPresenter<ITargetObjectHomeActionControl>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:TargetObjectSimpleHomeActionControlPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public TargetObjectSimpleHomeActionControlPresenter(ITargetObjectHomeActionControl view)
            : base(view)
        { }

        protected override void InitView()
        {
            base.InitView();

            // The cast expects View.Action to be a TargetObjectSimpleHomeAction; any other action
            // type throws InvalidCastException here.
            var action = (TargetObjectSimpleHomeAction)View.Action;
            // A prompt is set only when there is text to show and the user actually picks objects;
            // with an auto-selected target, or empty text, the selection control keeps its own
            // default.
            if (!string.IsNullOrEmpty(action.Confirmation) && !action.TargetObjectSelectionInfo.IsObjectAutoSelected)
            {
                View.SelectTargetObjectControl.SelectObjectConfirmation = action.Confirmation;
            }
        }

        protected override void TargetObjectsAreSelected(IList<string> selectedObjectPaths)
        {
            if (selectedObjectPaths == null)
            {
                throw new ArgumentNullException("selectedObjectPaths");
            }

            // The base handling runs before any object is bound or changed.
            base.TargetObjectsAreSelected(selectedObjectPaths);

            var action = (TargetObjectSimpleHomeAction)View.Action;
            // Capacity equals the path count, and exactly one result is added per path, so results
            // keep the order of selectedObjectPaths.
            var functionResults = new List<OperationResult>(selectedObjectPaths.Count);
            
            foreach (var stringAdsiPath in selectedObjectPaths)
            {
                // Declared outside the try so the catch can tell how far it got: if it is still
                // null, the AdsPath constructor threw and the raw string is used as the display
                // name.
                AdsPath objectPath = null;

                OperationResult funcResult;
                // Only COMException is caught, and it is caught per path, so a failing bind or
                // execute becomes an error result and the loop moves on; any other exception
                // leaves the method before any result is shown.
                try
                {
                    objectPath = new AdsPath(stringAdsiPath);
                    var adsiObject = BindToDirectoryObject(objectPath);
                    funcResult = action.Execute(adsiObject);
                }
                catch (COMException exc)
                {
                    var name = (objectPath != null ? AdsiHelper.GetObjectFullName(objectPath) : stringAdsiPath);

                    funcResult = OperationResult.CreateErrorOperationResult(name, exc, null);
                }

                functionResults.Add(funcResult);
            }

            DisplayResults(functionResults);

            // Redirect(string) ends the current response, so it has to come after DisplayResults.
            View.Context.Response.Redirect("~/Default.aspx");
        }
    }
}
