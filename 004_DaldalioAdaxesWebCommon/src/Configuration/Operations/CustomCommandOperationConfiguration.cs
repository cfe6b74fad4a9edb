/*
 * Configures an operation that runs a custom command. The command is identified by a Guid and
 * comes with descriptive CustomCommandInfo and CustomCommandSettings. The id and the info are
 * separate values, and the constructor stores both as given without comparing them. Settings gets
 * a default when none is passed. ReplaceCustomizations forwards all three to the new instance
 * while swapping the flag and the customizations.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using System;
    using Newtonsoft.Json;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
    using Daldalio.Adaxes.Web.Common.Configuration.Base;


    /// <summary>
    /// Defines settings for CustomCommand operation.
    /// </summary>
    public class CustomCommandOperationConfiguration : OperationConfiguration
    {
        // Fields

        private readonly Guid customCommandId;

        private readonly CustomCommandInfo customCommandInfo;

        private readonly CustomCommandSettings settings;


        // Constructors

        public CustomCommandOperationConfiguration( bool enabled, OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, int? groupIndex, int? orderPriority, Guid customCommandId, CustomCommandInfo customCommandInfo, CustomCommandSettings settings )
            : base( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority )
        {
            this.customCommandId = customCommandId;
            this.customCommandInfo = customCommandInfo;
            // A null settings argument is replaced by a CustomCommandSettings built from null, so
            // Settings is never null. Copies made by ReplaceCustomizations pass the existing
            // non-null object along and never take this branch.
            this.settings = settings ?? new CustomCommandSettings( null );
        }

        
        // Properties

        public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
        {
            get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CUSTOMCOMMAND; }
        }

        public Guid CustomCommandId => this.customCommandId;

        /// <summary>
        /// Json.NET uses the name "$$customCommandInfo" for this property instead of the C#
        /// property name.
        /// </summary>
        [ JsonProperty("$$customCommandInfo") ]
        public CustomCommandInfo CustomCommandInfo => this.customCommandInfo;


        public CustomCommandSettings Settings => this.settings;


        // Methods

        public override OperationConfiguration ReplaceCustomizations( OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled )
        {
            // The id, the info and the settings are passed by reference, so the copy shares them
            // with this instance.
            return new CustomCommandOperationConfiguration( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, this.GroupIndex, this.OrderPriority, this.CustomCommandId, this.CustomCommandInfo, this.Settings );
        }
    }
}
