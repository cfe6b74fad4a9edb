using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Client-side balloon behavior: shows a message balloon next to the target control. Other
    /// controls name it with RequiredScript to load its scripts; pages reach it by ClientID.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand,
        Level = AspNetHostingPermissionLevel.Minimal)]
    [TargetControlType(typeof(Control))]
    [
    ClientScriptComponentType("Daldalio.Adaxes.BalloonBehavior"),
    ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/BalloonBehavior.js"),
    RequiredScriptAttribute(typeof(CommonScripts))
    ]
    public class BalloonExtender : ExtenderBase
    {
    }
}
