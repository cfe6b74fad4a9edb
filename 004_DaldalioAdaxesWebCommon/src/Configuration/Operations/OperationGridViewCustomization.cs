/*
 * Pairs one grid view component with the display mode an operation uses there.
 * OperationConfiguration keeps a list of these pairs. Both values are enums set once in the
 * constructor and are not checked against the enum's defined members.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;


    [Serializable]
    public class OperationGridViewCustomization
    {
        // Fields

        private readonly ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM gridViewComponent;
        private readonly ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM displayMode;


        // Constructors

        public OperationGridViewCustomization( ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM gridViewComponent, ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM displayMode )
        {
            this.gridViewComponent = gridViewComponent;
            this.displayMode = displayMode;
        }


        // Properties

        public ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM GridViewComponent => this.gridViewComponent;

        public ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM DisplayMode => this.displayMode;

    }
}
