/*
 * Configures the Create operation with a nullable switch for all object types and a list of
 * specific object type names. The shared enable flag, customizations and ordering values live in
 * OperationConfiguration. The name list is kept in a read-only collection. ReplaceCustomizations
 * gives the copy its own array of names, so the two configurations never share the same underlying
 * list.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using System;
    using System.Collections.ObjectModel;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;


    /// <summary>
    /// Defines settings for Create operation.
    /// </summary>
    [Serializable]
    public class CreateOperationConfiguration : OperationConfiguration
    {
        // Fields

        private readonly bool? allObjectTypesEnabled;
        private ReadOnlyCollection<string> specificObjectTypes;

        // Constructors

        public CreateOperationConfiguration( bool enabled, OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, int? groupIndex, int? orderPriority, bool? allObjectTypesEnabled, string[] specificObjectTypes )
            : base( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority )
        {
            // Null is kept as its own state here; it is not turned into false.
            this.allObjectTypesEnabled = allObjectTypesEnabled;
            // A null array becomes an empty collection, so SpecificObjectTypes is never null and
            // has a Count of zero in that case.
            this.specificObjectTypes = new ReadOnlyCollection<string>( specificObjectTypes ?? new string[] { } );

        }


        // Properties

        public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CREATE;

        public bool? AllObjectTypesEnabled => this.allObjectTypesEnabled;

        public ReadOnlyCollection<string> SpecificObjectTypes => this.specificObjectTypes;


        // Methods

        public override OperationConfiguration ReplaceCustomizations( OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled )
        {
            // The names are copied into a fresh array before the new instance is built, and the
            // new read-only collection wraps that copy instead of this instance's list. For
            // example, with three names, a three-element array is created and filled starting at
            // index 0.
            var specificObjectTypes = new string[this.SpecificObjectTypes.Count];
            this.SpecificObjectTypes.CopyTo( specificObjectTypes, 0 );

            return new CreateOperationConfiguration( enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, this.GroupIndex, this.OrderPriority, this.AllObjectTypesEnabled, specificObjectTypes );
        }

    }
}
