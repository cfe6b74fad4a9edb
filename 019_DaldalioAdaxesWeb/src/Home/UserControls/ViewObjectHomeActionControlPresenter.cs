/*
 * Shows one directory object through a configurable viewer on the home page. The overridden
 * SetChildControlsVisibility makes the viewer panel visible exactly when a target is selected, and
 * LoadView only works while the panel is visible. It loads the viewer user control named in the
 * action's configuration, binds the selected object, configures the viewer, and fetches in one
 * call every property the viewer declares. If binding fails with a COM error, it shows the error
 * and redirects to HomeAction.aspx with only the action id, so no object path is carried over.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    public class ViewObjectHomeActionControlPresenter
        : SingleTargetObjectHomeActionControlPresenter<ViewObjectHomeActionControlPresenter._IViewObjectHomeActionControl>
    {
        public ViewObjectHomeActionControlPresenter(_IViewObjectHomeActionControl view)
            : base(view)
        {
        }

        protected override void LoadView()
        {
            base.LoadView();

            if (View.ViewerPanel.Visible)
            {
                View.TitleControl.Visible = false;

                ViewObjectHomeAction action = (ViewObjectHomeAction)View.Action;

                var viewer = (IDirectoryObjectViewer)View.Page.LoadControl(action.ViewerConfigElement.ControlPath);

                // A fixed ID keeps the dynamically loaded control's naming identical across
                // requests.
                viewer.ID = "ECtrl";

                View.ViewerPanel.AddControl(viewer);

                IAdmTop admTop;

                try
                {
                    // Index 0 is present here because the panel is visible only when the selection
                    // count is above zero.
                    admTop = BindToDirectoryObject(SelectedTargetObjectPaths[0]);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    OperationResult result = OperationResult.CreateErrorOperationResult(ex, null);

                    View.Page.DisplayResult(result);

                    string viewActionUrl = UrlBuilder.BuildUrl(
                        "~/HomeAction.aspx",
                        "id", View.Action.Id.ToString(string.Empty, CultureInfo.InvariantCulture));

                    View.Context.Response.Redirect(viewActionUrl);

                    return;
                }

                viewer.TargetObject = new BoundDirectoryObjectInfo(admTop);
                viewer.Configure(action.ViewerConfigElement,
                                 action.ObjectTypeElementFacade);

                // The provider carries this action so it can be rebuilt later from the action id.
                viewer.PrintViewConfigurationElementProvider =
                    new ViewObjectHomeActionConfigurationElementProvider(action);

                // Properties are first collected from the viewer and then fetched in a single call
                // on the bound object.
                var requiredProperties = new HashSet<string>();

                viewer.AddRequiredProperties(requiredProperties);

                viewer.TargetObject.FetchProperties(requiredProperties);
            }
        }

        protected override void SetChildControlsVisibility()
        {
            base.SetChildControlsVisibility();

            View.ViewerPanel.Visible = (SelectedTargetObjectPaths.Count > 0);
        }

        public interface _IViewObjectHomeActionControl : ITargetObjectHomeActionControl
        {
            Common.Controls.IPanel ViewerPanel { get; }
        }
    }
}
