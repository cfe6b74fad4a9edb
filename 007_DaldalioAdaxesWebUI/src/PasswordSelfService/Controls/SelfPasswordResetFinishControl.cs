/*
 * Shows the response key after a self-service reset request, as a script control rendered as a div
 * with a caption panel and a panel holding a bold label. ResponseKey and IsOffline are kept in
 * view state and, through their ClientProperty attributes, passed to the client component as
 * responseKey and isOffline.
 */
using System;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Web.PasswordSelfService.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Resources;

namespace Daldalio.Adaxes.Web.UI.PasswordSelfService.Controls
{
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/PasswordSelfService/SelfPasswordResetFinishControl.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.SelfPasswordResetFinishControl")]
    public class SelfPasswordResetFinishControl : ScriptControlBase, ISelfPasswordResetFinishControl
    {
        /// <summary>
        /// Default CSS class.
        /// </summary>
        private const string DefaultCss = "selfPasswordResetFinishCtrl";

        /// <summary>
        /// CSS class for response key label.
        /// </summary>
        private const string ResponseKeyCss = "selfPasswordResetFinishCtrl-responseKeyLabel";

        /// <summary>
        /// CSS class for offline mode.
        /// </summary>
        private const string IsOfflineCss = "selfPasswordResetFinishCtrl-isOffline";

        /// <summary>
        /// Two sibling panels in render order: the caption first, then the key label, which gets
        /// its CSS class here.
        /// </summary>
        protected override void CreateChildControls()
        {
            Panel panel = new Panel();
            Controls.Add(panel);
            Label keyLabel = new Label();
            keyLabel.Text = ManageDirectoryStrings.ResponseKeyLabel;
            panel.Controls.Add(keyLabel);

            Panel panelKey = new Panel();
            Controls.Add(panelKey);
            Label labelResponseKey = new Label();
            panelKey.Controls.Add(labelResponseKey);
            labelResponseKey.CssClass = ResponseKeyCss + " bold";
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// Adds its own classes before calling base, so they come first. With IsOffline true, the
        /// class list starts with "selfPasswordResetFinishCtrl
        /// selfPasswordResetFinishCtrl-isOffline".
        /// </summary>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            HtmlUtils.AddCssClass(cssClassBuilder, DefaultCss);
            if (this.IsOffline)
            {
                HtmlUtils.AddCssClass(cssClassBuilder, IsOfflineCss);
            }

            base.BuildCssClass(cssClassBuilder);
        }

        [ClientProperty]
        [ClientPropertyName("responseKey")]
        public string ResponseKey
        {
            // Returns an empty string when the key was never set.
            get { return ViewStateAccessor.GetValue<string>("ResponseKey", String.Empty); }
            set { ViewStateAccessor.SetValue("ResponseKey", value); }
        }

        [ClientPropertyName("isOffline")]
        [ClientProperty]
        public bool IsOffline
        {
            // False by default; BuildCssClass reads it at render, and it is also sent to the
            // client.
            get { return ViewStateAccessor.GetValue("IsOffline", false); }
            set { ViewStateAccessor.SetValue("IsOffline", value); }
        }
    }
}
