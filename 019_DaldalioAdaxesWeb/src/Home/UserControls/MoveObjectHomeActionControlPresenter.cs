/*
 * Moves one or more selected directory objects to a new parent container. After the user picks
 * objects, the move either runs at once into a predefined container or a container picker is
 * shown, whose roots may be derived from the selected objects' domain. Both routes end in
 * MoveObject, which binds the new parent once, moves each object on its own, displays all results
 * together and redirects to Default.aspx.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    public class MoveObjectHomeActionControlPresenter
        : TargetObjectHomeActionControlPresenter<IMoveObjectHomeActionControl>
    {
        public MoveObjectHomeActionControlPresenter(IMoveObjectHomeActionControl view)
            : base(view)
        {
        }

        protected override void InitView()
        {
            base.InitView();

            var action = (MoveObjectHomeAction)View.Action;
            // With a predefined container, selecting objects triggers the move, so the
            // confirmation goes on the object selector; otherwise selection leads to a Next step
            // and the confirmation goes on the container picker.
            if (action.TargetContainerSelectionInfo.IsContainerPredefined)
            {
                View.SelectTargetObjectControl.SelectObjectConfirmation = action.Confirmation;
            }
            else
            {
                View.SelectTargetObjectControl.SelectObjectButtonText = Strings.NextBtnText;
                View.SelectTargetContainerControl.SelectContainerConfirmation = action.Confirmation;
            }

            View.SelectTargetContainerControl.ContainerSelected += SelectTargetContainerControl_ContainerSelected;
            View.SelectTargetContainerControl.Cancelled += SelectTargetContainerControl_Cancelled;
        }

        protected override void LoadView()
        {
            base.LoadView();

            // When objects are already selected, the container picker is shown again with
            // firstInit false, unlike the true passed right after selection.
            if (SelectedTargetObjectPaths.Count == 0)
            {
                View.SelectTargetObjectControl.Visible = true;
                View.SelectTargetContainerPanel.Visible = false;
            }
            else
            {
                DisplaySelectTargetContainerControl(false);
            }
        }

        protected override void PreRenderView()
        {
            var action = (MoveObjectHomeAction)View.Action;
            // Steps are numbered only for the two-step flow; a predefined container or an
            // auto-selected object leaves StepNumber untouched.
            if (!action.TargetContainerSelectionInfo.IsContainerPredefined
                && !action.TargetObjectSelectionInfo.IsObjectAutoSelected)
            {
                if (SelectedTargetObjectPaths.Count == 0)
                {
                    StepNumber = 1;
                }
                else
                {
                    StepNumber = 2;
                }
            }

            base.PreRenderView();
        }


        protected override void TargetObjectsAreSelected(IList<string> selectedObjectPaths)
        {
            base.TargetObjectsAreSelected(selectedObjectPaths);

            var action = (MoveObjectHomeAction)View.Action;
            if (action.TargetContainerSelectionInfo.IsContainerPredefined)
            {
                MoveObject(action.TargetContainerSelectionInfo.DefaultContainerInfo.DefaultContainerPath);
            }
            else
            {
                DisplaySelectTargetContainerControl(true);
            }
        }


        private void DisplaySelectTargetContainerControl(bool firstInit)
        {
            // With an empty selection this falls back to the object selector instead of showing a
            // picker with nothing to move.
            if (SelectedTargetObjectPaths.Count == 0)
            {
                View.SelectTargetObjectControl.Visible = true;
                View.SelectTargetContainerPanel.Visible = false;
                return;
            }

            View.SelectTargetObjectControl.Visible = false;
            View.SelectTargetContainerPanel.Visible = true;

            var action = (MoveObjectHomeAction)View.Action;

            // initialize SelectTargetContainerControl only if container paths has not been initialized
            if (action.TargetContainerSelectionInfo.RootContainerInfo == null)
            {
                // Default roots are built from the selected objects only when the action
                // configures no root container of its own.
                InitDefaultRootsForTargetContainer(firstInit);
            }

            // initialize SelectTargetContainerControk title and hints
            action.TargetContainerSelectionInfo.InitSelectContainerControl(View.SelectTargetContainerControl,
                                                                            firstInit);

            // One object gets the singular title; two or more get the plural.
            if (SelectedTargetObjectPaths.Count == 1)
            {
                View.SelectTargetContainerControl.Title = Strings.ChooseNewLocationForObject;
            }
            else
            {
                View.SelectTargetContainerControl.Title = Strings.ChooseNewLocationForObjects;
            }
        }

        private void InitDefaultRootsForTargetContainer(bool firstInit)
        {
            MoveObjectRootBuilder rootBuilder;
            // A single object hands its own path to the root builder, while several objects hand
            // over a shared domain or null.
            if (SelectedTargetObjectPaths.Count == 1)
            {
                rootBuilder = new MoveObjectRootBuilder(
                    new AdsPath(SelectedTargetObjectPaths[0]),
                    View.Context);
            }
            else
            {
                string objectDomain = null;
                foreach (string targetObjectPath in SelectedTargetObjectPaths)
                {
                    var adsPath = new AdsPath(targetObjectPath);
                    // A common domain is kept only if every path is a DN path in the same domain,
                    // compared case-insensitively. For example, two DNs ending in DC=corp,DC=local
                    // yield that domain's name, but a third DN in another domain, or any non-DN
                    // path, resets it to null and stops the loop.
                    if (adsPath.PathType != AdsPathType.DN)
                    {
                        // object from another domain - use default roots
                        objectDomain = null;
                        break;
                    }
                    string currentDomain =
                        Transform.ExtractDomainNameFromDN(new DN(adsPath.DN));
                    if (objectDomain == null)
                    {
                        objectDomain = currentDomain;
                    }
                    else if (!StringComparer.OrdinalIgnoreCase.Equals(objectDomain, currentDomain))
                    {
                        // different domains - use default roots
                        objectDomain = null;
                        break;
                    }
                }
                rootBuilder = new MoveObjectRootBuilder(objectDomain, View.Context);
            }
            rootBuilder.InitSelectContainerControl(View.SelectTargetContainerControl, firstInit);
        }


        private void MoveObject(AdsPath newParentContainerAdsPath)
        {
            IADsContainer newParent;
            try
            {
                // The new parent is bound once before the loop; if that fails, nothing is moved,
                // the error is shown and the user is sent to Default.aspx.
                newParent = (IADsContainer)BindToDirectoryObject(newParentContainerAdsPath);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                OperationResult bindResult = OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(bindResult);
                View.Context.Response.Redirect("~/Default.aspx");
                return;
            }

            var results = new List<OperationResult>(SelectedTargetObjectPaths.Count);
            OperationResult result;
            // Each object is moved on its own, so a COM failure on one object adds an error result
            // and the loop continues with the rest, giving one result per selected path.
            foreach (string objectPath in SelectedTargetObjectPaths)
            {
                AdsPath adsPath = null;
                try
                {
                    adsPath = new AdsPath(objectPath);
                    IAdmTop movedObject = BindToDirectoryObject(adsPath);
                    string newName;
                    result = AdsiHelper.MoveObject(movedObject, newParent, View.Context, out newName);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // If the AdsPath could not be built, the raw path string names the object in
                    // the error.
                    string objectName = adsPath != null ?
                        AdsiHelper.GetObjectFullName(adsPath) : objectPath;
                    result = OperationResult.CreateErrorOperationResult(
                        objectName, ex, null);
                }
                results.Add(result);
            }

            // All per-object results are shown together before the redirect, whether the moves
            // succeeded or not.
            DisplayResults(results);
            View.Context.Response.Redirect("~/Default.aspx");
        }


        private void SelectTargetContainerControl_ContainerSelected(object sender, EventArgs e)
        {
            // Get the selected container path.
            string newParentContainerPath = View.SelectTargetContainerControl.SelectedContainerPath;

            // Check the validity of the search node path.
            if (string.IsNullOrEmpty(newParentContainerPath))
            {
                return;
            }

            // Only a non-empty path reaches the move; an empty one returns above with no move and
            // no redirect.
            MoveObject(new AdsPath(newParentContainerPath));
        }


        private void SelectTargetContainerControl_Cancelled(object sender, EventArgs e)
        {
            Cancel();
        }
    }
}
