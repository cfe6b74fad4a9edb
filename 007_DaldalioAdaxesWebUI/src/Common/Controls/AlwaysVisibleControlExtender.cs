using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Client-side behavior that keeps the target control in view: the element stays docked at the
    /// chosen horizontal and vertical position of the window while the page scrolls.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand,
        Level = AspNetHostingPermissionLevel.Minimal)]
    [TargetControlType(typeof(Control))]
    [
    ClientScriptComponentType("Daldalio.Adaxes.AlwaysVisibleControlBehavior"),
    ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/AlwaysVisibleControlBehavior.js"),
    RequiredScriptAttribute(typeof(CommonScripts))
    ]
    public class AlwaysVisibleControlExtender : ExtenderBase
    {
        /// <summary>
        /// The horizontal side of the window the element is docked to; left by default.
        /// </summary>
        [
        ClientPropertyName("horizontalPosition"),
        ClientProperty,
        DefaultValue(HorizontalPosition.Left)
        ]
        public HorizontalPosition HorizontalPosition
        {
            get { return ViewStateAccessor.GetValue<HorizontalPosition>("HorizontalPosition", HorizontalPosition.Left); }
            set { ViewStateAccessor.SetValue<HorizontalPosition>("HorizontalPosition", value); }
        }

        /// <summary>
        /// The vertical side of the window the element is docked to; top by default.
        /// </summary>
        [
        ClientPropertyName("verticalPosition"),
        ClientProperty,
        DefaultValue(VerticalPosition.Top)
        ]
        public VerticalPosition VerticalPosition
        {
            get { return ViewStateAccessor.GetValue<VerticalPosition>("VerticalPosition", VerticalPosition.Top); }
            set { ViewStateAccessor.SetValue<VerticalPosition>("VerticalPosition", value); }
        }
    }
}
