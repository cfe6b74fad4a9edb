/*
 * Describes the setup of the operation that adds members. On top of the enable flag,
 * customizations, group index and order priority kept by OperationConfiguration, it stores whether
 * filtering is used, the filter settings, and whether the search starts on its own. Both flags are
 * nullable and stored as given, so null stays distinct from false. ReplaceCustomizations is the
 * only way to get a changed copy.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
    using Daldalio.Adaxes.Web.Common.Configuration.Base;


    /// <summary>
    /// Defines settings for AddMembers operation.
    /// </summary>
    [Serializable]
    public class AddMembersOperationConfiguration : OperationConfiguration
    {
        // Fields

        private readonly bool? filterEnabled;
        private readonly MembersFilterSettings filterSettings;
        private readonly bool? autoStartSearchEnabled;

        // Constructors

        public AddMembersOperationConfiguration( bool enabled, OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, int? groupIndex, int? orderPriority, bool? filterEnabled, MembersFilterSettings filterSettings, bool? autoStartSearchEnabled )
            : base( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority )
        {
            // None of the three added values is checked, so FilterSettings may be null, and either
            // flag may be null.
            this.filterEnabled = filterEnabled;
            this.filterSettings = filterSettings;
            this.autoStartSearchEnabled = autoStartSearchEnabled;
        }


        // Properties

        public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ADDMEMBERS;

        public bool? FilterEnabled => this.filterEnabled;

        public MembersFilterSettings FilterSettings => this.filterSettings;

        public bool? AutoStartSearchEnabled => this.autoStartSearchEnabled;


        // Methods

        public override OperationConfiguration ReplaceCustomizations( OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled )
        {
            // Builds a new instance rather than changing this one. Only the flag and the two
            // customization arrays come from the caller; the group index, the order priority and
            // all three filter values are carried over. FilterSettings is passed by reference, so
            // the original and the copy share the same object.
            return new AddMembersOperationConfiguration( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, this.GroupIndex, this.OrderPriority, this.FilterEnabled, this.FilterSettings, this.AutoStartSearchEnabled );
        }
    }
}
