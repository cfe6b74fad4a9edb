/*
 * Pairs an object type name with the display mode an operation uses for objects of that type.
 * OperationConfiguration keeps a list of these pairs.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;


    [Serializable]
    public class OperationObjectTypeCustomization
    {
        // Fields

        private readonly string objectType;
        private readonly ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM displayMode;


        // Constructors

        public OperationObjectTypeCustomization( string objectType, ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM displayMode )
        {
            // The name is stored as given, so null or empty values are not rejected here.
            this.objectType = objectType;
            this.displayMode = displayMode;
        }


        // Properties

        public string ObjectType => this.objectType;

        public ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM DisplayMode => this.displayMode;

    }
}
