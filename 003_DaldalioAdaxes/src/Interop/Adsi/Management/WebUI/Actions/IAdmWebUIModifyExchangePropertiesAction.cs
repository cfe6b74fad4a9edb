using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to manage Exchange server related attributes and properties of the specified object.
    /// </summary>
    [ComVisible(true)]
    [Guid("CEDBEB88-F8E4-5B4A-A82A-6B51EAB8E7ED")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIModifyExchangePropertiesAction : IAdmWebUIAction
    {
        /// <summary>
        /// The object the action is performed on.
        /// </summary>
        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }

        ADM_WEBUI_RECIPEINT_TYPES_ENUM RecipeintType { get; set; }

        IAdmWebUIExchangePropertiesSettings Parameters { get; set; }
    }
}
