/*
 * Shows a cancel/rollup button for a pending operation, identified by an integer ID, and turns
 * client-side notices into server events. The client component receives two postback references,
 * one carrying "Cancelled" and one carrying "Completed". When the browser posts back with either
 * argument, RaisePostBackEvent raises OperationCancelled or OperationCompleted. The operation ID
 * is kept in control state so it survives postbacks even with view state disabled, while
 * ServiceUrl is kept in view state.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Drawing.Design;
using ComponentArt.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Permissions;
using System.Web;

using Daldalio.Adaxes.Web.UI.ValueProcessors;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Web.Services;
using System.Runtime.Serialization.Json;

using Daldalio.Adaxes.Web.UI;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    [
        ClientScriptReference(ScriptFilePath="~/ClientSide/Common/PendingOperationPanel.js"),
        ClientScriptComponentType("Daldalio.Adaxes.PendingOperationPanel"),
        AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal),
        AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)
    ]
    public class PendingOperationPanel : ScriptControlBase, IPostBackEventHandler, INamingContainer
    {
        /// <summary>
        /// -1 means no operation and matches the property's DefaultValue.
        /// </summary>
        private int pendingOperationId = -1;
        /// <summary>
        /// These strings are both embedded in the postback references and compared in
        /// RaisePostBackEvent, so a single constant serves both sides.
        /// </summary>
        private const string operationCancelledName = "Cancelled";
        private const string operationCompletedName = "Completed";
        
        /// <summary>
        /// Unique keys for the handlers stored in the control's Events list.
        /// </summary>
        private static readonly object operationCancelledEventKey = new object();
        private static readonly object operationCompletedEventKey = new object();
        
        private CancelRollupButton cancelRollupButton;

        public void RaisePostBackEvent(string eventArgument)
        {
            // The comparison is ordinal and case-sensitive. Any other argument is ignored without
            // raising an event.
            if (StringComparer.Ordinal.Equals(operationCancelledName, eventArgument))
            {
                OnOperationCancelled(EventArgs.Empty);
                return;
            }
            if (StringComparer.Ordinal.Equals(operationCompletedName, eventArgument))
            {
                OnOperationCompleted(EventArgs.Empty);
                return;
            }
        }

        protected override void CreateChildControls()
        {
            // The button sits inside a one-cell table built from literal markup.
            Controls.Add(new LiteralControl("<table><tr><td>"));
            cancelRollupButton = new CancelRollupButton();
            // A fixed ID gives the button a predictable ClientID inside this naming container.
            // That ClientID is handed to the client component.
            cancelRollupButton.ID = "CBtn";
            Controls.Add(cancelRollupButton);
            cancelRollupButton.DisabledHoverBehavior = true;
            Controls.Add(new LiteralControl("</td></tr></table>"));
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Without this registration, ASP.NET never calls SaveControlState and
            // LoadControlState, and the operation ID would be lost on postback.
            Page.RegisterRequiresControlState(this);
        }

        protected override object SaveControlState()
        {
            // The saved state is a Pair of the base class's state and the operation ID, and
            // LoadControlState unpacks it in that order.
            return new Pair(base.SaveControlState(), pendingOperationId);
        }

        protected override void LoadControlState(object savedState)
        {
            // With no saved state, the ID keeps its current value, which is -1 unless it was
            // assigned earlier.
            if (savedState == null)
                return;

            // State of an unexpected shape causes an InvalidCastException, which is swallowed. The
            // ID then keeps its current value.
            try
            {
                var pair = (Pair)savedState;
                base.LoadControlState(pair.First);
                pendingOperationId = (int)pair.Second;
            }
            catch (InvalidCastException)
            {}
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
                throw new ArgumentNullException("descriptor");

            base.BuildScriptDescriptor(descriptor);

            // The client component gets the button as a linked component, plus script strings that
            // post back to this control with each event argument.
            descriptor.AddComponentProperty("cancelRollupButton", cancelRollupButton.ClientID);
            descriptor.AddProperty("cancelledPostBackReference", Page.ClientScript.GetPostBackEventReference(this, operationCancelledName));
            descriptor.AddProperty("completedPostBackReference", Page.ClientScript.GetPostBackEventReference(this, operationCompletedName));
        }

        public event EventHandler OperationCancelled
        {
            add { this.Events.AddHandler(operationCancelledEventKey, value); }
            remove { this.Events.RemoveHandler(operationCancelledEventKey, value); }
        }

        public event EventHandler OperationCompleted
        {
            add { this.Events.AddHandler(operationCompletedEventKey, value); }
            remove { this.Events.RemoveHandler(operationCompletedEventKey, value); }
        }

        [
            ClientProperty,
            ClientPropertyName("pendingOperationId"),
            DefaultValue(-1),
        ]
        public int PendingOperationId
        {
            get { return pendingOperationId; }
            set { pendingOperationId = value; }
        }
        
        [
            Localizable(true),
            DefaultValue(""),
        ]
        public string PendingOperationStatusText
        {
            get
            {
                // The status text lives on the button itself, so child controls are created on
                // demand even when this property is read or written before CreateChildControls
                // would normally run.
                EnsureChildControls();
                return cancelRollupButton.StatusText;
            }
            set
            {
                EnsureChildControls();
                cancelRollupButton.StatusText = value;
            }
        }

        [
            ClientPropertyName("serviceUrl"),
            ClientProperty,
            UrlProperty,
            RequiredProperty,
            DefaultValue(""),
        ]
        public string ServiceUrl
        {
            // Required and sent to the client as serviceUrl. It defaults to an empty string.
            get { return ViewStateAccessor.GetValue("ServiceUrl", String.Empty); }
            set { ViewStateAccessor.SetValue("ServiceUrl", value); }
        }

        protected virtual void OnOperationCancelled(EventArgs args)
        {
            // The handler is looked up in Events. When nothing is subscribed, the event is simply
            // not raised.
            EventHandler handler = (EventHandler)Events[operationCancelledEventKey];
            if (handler != null)
                handler(this, args);
        }
        
        protected virtual void OnOperationCompleted(EventArgs args)
        {
            EventHandler handler = (EventHandler)Events[operationCompletedEventKey];
            if (handler != null)
                handler(this, args);
        }
    }
}
