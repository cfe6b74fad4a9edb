/*
 * Describes the setup of the operation that adds an object to groups. It mirrors the members
 * variant but uses GroupFilterSettings for its filter. It adds a nullable filter flag, the filter
 * settings and a nullable auto-search flag to the shared state in OperationConfiguration.
 * Everything is set once in the constructor, and changes are made by building a new instance
 * through ReplaceCustomizations.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
    using Daldalio.Adaxes.Web.Common.Configuration.Base;


    /// <summary>
    /// Defines settings for AddToGroup operation.
    /// </summary>
    [Serializable]
    public class AddToGroupOperationConfiguration : OperationConfiguration
    {
        // Fields

        private readonly bool? filterEnabled;
        private readonly GroupFilterSettings filterSettings;
        private readonly bool? autoStartSearchEnabled;


        // Constructors

        public AddToGroupOperationConfiguration( bool enabled, OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, int? groupIndex, int? orderPriority, bool? filterEnabled, GroupFilterSettings filterSettings, bool? autoStartSearchEnabled )
            : base( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority )
        {
            // All three values are stored as passed with no checks, so the filter settings and
            // both flags may be null.
            this.filterEnabled = filterEnabled;
            this.filterSettings = filterSettings;
            this.autoStartSearchEnabled = autoStartSearchEnabled;
        }


        // Properties

        public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ADDTOGROUP;

        public bool? FilterEnabled => this.filterEnabled;

        public GroupFilterSettings FilterSettings => this.filterSettings;

        public bool? AutoStartSearchEnabled => this.autoStartSearchEnabled;


        // Methods

        public override OperationConfiguration ReplaceCustomizations( OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled )
        {
            // Reads the auto-search field directly, which holds the same value the
            // AutoStartSearchEnabled property returns. The group index, the order priority and the
            // shared GroupFilterSettings reference carry over, while the enable flag and both
            // customization arrays are replaced.
            return new AddToGroupOperationConfiguration( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, this.GroupIndex, this.OrderPriority, this.FilterEnabled, this.FilterSettings, this.autoStartSearchEnabled );
        }
    }
}
