/*
 * Base for every per-operation setup in the web interface. It keeps the enable flag, the
 * visibility rules per object type and per grid view component, and an optional group index and
 * order priority. Subclasses add their own settings and report a fixed or stored OperationType.
 * State is set once in the constructor and exposed read-only. Changing the customizations goes
 * through ReplaceCustomizations, which each subclass implements by returning a new instance of its
 * own type.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using System;
    using System.Collections.ObjectModel;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;


    /// <summary>
    /// Configuration instance contains settings for single operation like temporary/permanently off, visibility in different contexts (ctx-menu, view-only, scope-pane) and so on.
    /// </summary>
    [Serializable]
    public abstract class OperationConfiguration
    {
        // Fields

        private readonly bool enabled;
        /// <summary>
        /// These two collections are only assigned in the constructor, so they never change after
        /// construction.
        /// </summary>
        private ReadOnlyCollection<OperationObjectTypeCustomization> objectTypeVisibilityCustomizations;
        private ReadOnlyCollection<OperationGridViewCustomization> gridViewVisibilityCustomizations;
        private readonly int? groupIndex;
        private readonly int? orderPriority;


        // Constructors

        protected OperationConfiguration( bool enabled, OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, int? groupIndex, int? orderPriority )
        {
            this.enabled = enabled;
            // Null customization arrays become empty collections, so both properties can be
            // enumerated without a null check. A non-null array is wrapped rather than copied.
            this.objectTypeVisibilityCustomizations = new ReadOnlyCollection<OperationObjectTypeCustomization>( objectTypeVisibilityCustomizations ?? new OperationObjectTypeCustomization[] { } );
            this.gridViewVisibilityCustomizations = new ReadOnlyCollection<OperationGridViewCustomization>( gridViewVisibilityCustomizations ?? new OperationGridViewCustomization[] { } );
            this.groupIndex = groupIndex;
            this.orderPriority = orderPriority;
        }


        // Properties

        public abstract ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
        {
            get;
        }

        public bool Enabled => this.enabled;

        public ReadOnlyCollection<OperationObjectTypeCustomization> ObjectTypeVisibilityCustomizations =>
            objectTypeVisibilityCustomizations;

        public ReadOnlyCollection<OperationGridViewCustomization> GridViewVisibilityCustomizations =>
            gridViewVisibilityCustomizations;

        /// <summary>
        /// Both values are nullable and stored unchanged; this class applies no default and no
        /// range check to either.
        /// </summary>
        public int? GroupIndex => this.groupIndex;

        public int? OrderPriority => this.orderPriority;


        // Methods

        public abstract OperationConfiguration ReplaceCustomizations( OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled );

    }
}
