/*
 * Common settings of a Web UI action: identifier, texts, icon index and on/off switches. All of
 * them are settable except ActionType.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    [ComVisible(true)]
    [Guid("1BD4AF44-53E2-5927-9B2F-AF211E884C48")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIAction
    {
        string Id { get; set; }

        string DisplayName { get; set; }

        string Description { get; set; }

        string Confirmation { get; set; }

        /// <summary>
        /// This interface gives no setter. IAdmWebUIActionCollection.Create takes this same enum
        /// when it makes an action.
        /// </summary>
        ADM_WEBUI_ACTION_TYPE_ENUM ActionType { get; }

        bool IsCustomConfirmationEnabled { get; set; }

        bool Enabled { get; set; }

        int IconIndex { get; set; }
    }
}
