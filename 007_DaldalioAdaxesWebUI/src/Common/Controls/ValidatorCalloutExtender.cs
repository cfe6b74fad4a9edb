/*
 * An extender that attaches the client behavior Daldalio.Adaxes.ValidatorCalloutBehavior to a
 * validator control and loads the BalloonExtender scripts it depends on. Its view-state properties
 * give the highlight CSS class, balloon width, position, z-index and error text, and are sent to
 * the client under their ClientPropertyName names. BuildScriptDescriptor also sends whether the
 * validator failed on the server, so a callout can show on the first render after a postback.
 */
using System;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Security.Permissions;
using System.Web;
using System.Web.UI.HtmlControls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    [
    RequiredScriptAttribute(typeof(BalloonExtender)),
    TargetControlType(typeof(IValidator)),
    ClientScriptComponentType("Daldalio.Adaxes.ValidatorCalloutBehavior"),
    AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal),
    ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/ValidatorCalloutBehavior.js")
    ]
    public class ValidatorCalloutExtender : ExtenderBase
    {
        /// <summary>
        /// The getter's fallback of "invalid" matches the declared DefaultValue.
        /// </summary>
        [
        ClientProperty,
        DefaultValue("invalid"),
        ClientPropertyName("highlightCssClass"),
        ]
        public string HighlightCssClass
        {
            get { return ViewStateAccessor.GetValue<string>("HighlightCssClass", "invalid"); }
            set { ViewStateAccessor.SetValue<string>("HighlightCssClass", value); }
        }

        /// <summary>
        /// DefaultValue(typeof(Unit), "") stands for the same empty Unit the getter falls back to.
        /// </summary>
        [
        ClientProperty,
        DefaultValue(typeof(Unit), ""),
        ClientPropertyName("balloonWidth"),
        ]
        public Unit Width
        {
            get { return ViewStateAccessor.GetValue<Unit>("Width", Unit.Empty); }
            set { ViewStateAccessor.SetValue<Unit>("Width", value); }
        }

        /// <summary>
        /// Localizable marks the balloon text for resource-based translation.
        /// </summary>
        [
        ClientProperty,
        Localizable(true),
        ClientPropertyName("errorDescription"),
        ]
        public string ErrorDescription
        {
            get { return ViewStateAccessor.GetValue<string>("ErrorDescription", String.Empty); }
            set { ViewStateAccessor.SetValue<string>("ErrorDescription", value); }
        }

        /// <summary>
        /// The getter falls back to BoxSide.Top.
        /// </summary>
        [
        ClientProperty,
        ClientPropertyName("balloonPosition"),
        DefaultValue(0)
        ]
        public BoxSide Position
        {
            get { return ViewStateAccessor.GetValue<BoxSide>("Position", BoxSide.Top); }
            set { ViewStateAccessor.SetValue<BoxSide>("Position", value); }
        }

        /// <summary>
        /// The getter falls back to 0; no DefaultValue is declared.
        /// </summary>
        [
        ClientPropertyName("balloonExplicitZIndex"),
        ClientProperty
        ]
        public int BalloonExplicitZIndex
        {
            get { return ViewStateAccessor.GetValue<int>("BalloonExplicitZIndex", 0); }
            set { ViewStateAccessor.SetValue<int>("BalloonExplicitZIndex", value); }
        }

        /// <summary>
        /// Adds "invalid" as the negated IsValid of the target validator; the cast relies on
        /// TargetControlType(IValidator) and would throw InvalidCastException for any other
        /// control.
        /// </summary>
        protected override void BuildScriptDescriptor(System.Web.UI.ScriptBehaviorDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            descriptor.AddProperty("invalid", !((IValidator)TargetControl).IsValid);
        }
    }
}
