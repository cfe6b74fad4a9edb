/*
 * A server-side extender for the client behavior Daldalio.Adaxes.PopupBehavior, loaded from the
 * listed script along with the CommonScripts scripts. Its properties, kept in view state, are
 * marked ClientProperty and sent under the names given in ClientPropertyName, controlling the
 * parent element, the X and Y offsets, the positioning mode and reparenting.
 */
using System;
using System.Web.UI;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using System.Security.Permissions;
using System.Web;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// TargetControlType(Control) lets the extender attach to any control.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand,
        Level = AspNetHostingPermissionLevel.Minimal)]
    [TargetControlType(typeof(Control))]
    [
    ClientScriptComponentType("Daldalio.Adaxes.PopupBehavior"),
    ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/PopupBehavior.js"),
    RequiredScriptAttribute(typeof(CommonScripts))
    ]
    public class PopupExtender : ExtenderBase
    {
        #region Properties

        /// <summary>
        /// Required, and names another element by its ID; empty when unset.
        /// </summary>
        [
        ClientProperty,
        ClientPropertyName("parentElement"),
        ElementReference,
        RequiredProperty,
        IDReferenceProperty
        ]
        public string ParentElementID
        {
            get { return ViewStateAccessor.GetValue<string>("ParentElementID", String.Empty); }
            set { ViewStateAccessor.SetValue<string>("ParentElementID", value); }
        }


        /// <summary>
        /// The getter's fallback of 0 matches DefaultValue(0); keep the two equal if either is
        /// changed.
        /// </summary>
        [
        ClientPropertyName("x"),
        ClientProperty,
        DefaultValue(0)
        ]
        public int X
        {
            get { return ViewStateAccessor.GetValue<int>("X", 0); }
            set { ViewStateAccessor.SetValue<int>("X", value); }
        }


        [
        ClientPropertyName("y"),
        ClientProperty,
        DefaultValue(0)
        ]
        public int Y
        {
            get { return ViewStateAccessor.GetValue<int>("Y", 0); }
            set { ViewStateAccessor.SetValue<int>("Y", value); }
        }


        /// <summary>
        /// Absolute is both the getter fallback and the declared DefaultValue.
        /// </summary>
        [
        ClientPropertyName("positioningMode"),
        ClientProperty,
        DefaultValue(PositioningMode.Absolute)
        ]
        public PositioningMode PositioningMode
        {
            get { return ViewStateAccessor.GetValue<PositioningMode>("PositioningMode", PositioningMode.Absolute); }
            set { ViewStateAccessor.SetValue<PositioningMode>("PositioningMode", value); }
        }


        [
        ClientPropertyName("reparent"),
        ClientProperty,
        DefaultValue(false)
        ]
        public bool Reparent
        {
            get { return ViewStateAccessor.GetValue<bool>("Reparent", false); }
            set { ViewStateAccessor.SetValue<bool>("Reparent", value); }
        }

        #endregion Properties
    }
}
