/*
 * Base for pop-up pages that let the user pick directory objects and hand them to the window that
 * opened the pop-up. OnPreRender fills a startup script with the select control's client ID and
 * the callback name kept in view state. That script attaches to the control's selected and
 * cancelled events, calls the opener's function with the selection, and closes the window.
 */
namespace Daldalio.Adaxes.Web.UI.Common.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Web;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
	using Daldalio.Adaxes.Web.Configuration;

    /// <summary>
    /// This a base class for select objects dialog page.
    /// </summary>
    public abstract class SelectObjectPageBase : ViewPageBase
    {
        /// <summary>
        /// Used as a string.Format template, so literal braces are doubled: {0} is the control's
        /// client ID and {1} the callback name. Partial loads are skipped, so the handlers are
        /// attached only on the first full load.
        /// </summary>
        private const string pageStartupJavaScript = @"
var selectObjControl;
Sys.Application.add_load(
    function(source, args)
    {{
        if (args.get_isPartialLoad()) {{ return; }}
        selectObjControl = $find('{0}');
        selectObjControl.add_objectsSelected(selectObjectControl_objectSelected);
        selectObjControl.add_cancelled(selectObjectControl_cancelled);
    }}
);

Sys.Application.add_unload(
    function(source, args)
    {{
        selectObjControl.remove_objectsSelected(selectObjectControl_objectSelected);
        selectObjControl.remove_cancelled(selectObjectControl_cancelled);
    }}
)

function selectObjectControl_objectSelected(source, args)
{{
    var callbackFunctionName = ""{1}"";
    selectObjectCallbackFunction = opener[callbackFunctionName];
    Sys.Debug.assert(selectObjectCallbackFunction != null);
    if (selectObjectCallbackFunction != null)
    {{
        try
        {{
            selectObjectCallbackFunction(args.get_selectedObjects());
        }}
        catch (exception)
        {{
            alert(exception.message);
            return;
        }}
    }}
    window.close();
}}

function selectObjectControl_cancelled(source, args)
{{
    window.close();
}}";

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

			// Set after base.OnInit, so the subclass must have its SelectObjectControl available
			// by then.
			SelectObjectControl.AutoStartSearch = WebInterfaceSection.ReadOnlyInstance.AutoStartSearchForSelectObjectDialog;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // A null callback name formats as an empty string, so the opener lookup then fails the
            // client-side assert and the window simply closes.
            string script = string.Format(
                CultureInfo.InvariantCulture,
                pageStartupJavaScript,
                this.SelectObjectControl.ClientID,
                HttpUtility.HtmlEncode(ClientSideCallbackFunctionName));

            this.Page.ClientScript.RegisterStartupScript(GetType(), "SelectObjectStartupScript", script, true);
        }

        protected override bool IsPageComponentEnabled
        {
            // Always true, so EnsurePageComponentIsEnabled never redirects these dialogs.
            get { return true; }
        }

        protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }

            base.BuildRequiredCssFilesCollection(files);
            files.Add("SelectObjectPage.css");
        }

        protected string ClientSideCallbackFunctionName
        {
            // Kept in view state, so a name set on the first request survives postbacks; it is
            // null until a subclass sets it.
            get { return (string)this.ViewState["ClientSideCallbackFunctionName"]; }
            set { this.ViewState["ClientSideCallbackFunctionName"] = value; }
        }

        protected abstract SelectDirectoryObjectControl SelectObjectControl { get; }
    }
}
