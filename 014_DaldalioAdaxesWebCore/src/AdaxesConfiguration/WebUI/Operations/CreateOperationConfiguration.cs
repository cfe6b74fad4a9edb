/*
 * Holds the settings of the create operation: an optional all-object-types flag and a list of
 * object type names, added to the visibility, group and order data kept by the base class.
 * ReplaceCustomizations builds a new instance with new visibility data and a new enabled flag. The
 * copy keeps the flag and a fresh array of the type names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations
{
  /// <summary>
  /// Settings for the create operation. A null list of specific object types becomes an empty
  /// read-only collection, so SpecificObjectTypes is never null.
  /// </summary>
  public class CreateOperationConfiguration : OperationConfiguration
  {
    private readonly bool? allObjectTypesEnabled;
    private ReadOnlyCollection<string> specificObjectTypes;

    public CreateOperationConfiguration(
      bool enabled,
      OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, 
      OperationGridViewCustomization[] gridViewVisibilityCustomizations,
      int? groupIndex,
      int? orderPriority,
      bool? allObjectTypesEnabled,
      string[] specificObjectTypes)
        : base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
    {
      // Kept nullable so that "not set" stays distinct from false.
      this.allObjectTypesEnabled = allObjectTypesEnabled;
      // The array is wrapped, not copied, so later changes to the caller's array show through this
      // collection; a null argument gives Count 0.
      this.specificObjectTypes = new ReadOnlyCollection<string>(specificObjectTypes ?? new string[] {});
    }

		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CREATE;

		public override OperationConfiguration ReplaceCustomizations(
      OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, 
      OperationGridViewCustomization[] gridViewVisibilityCustomizations, 
      bool enabled)
    {
      // ToArray builds a new array, so the copy wraps its own array and does not share one with
      // this instance. An empty collection gives an empty array, never null.
      return new CreateOperationConfiguration(
        enabled,
        objectTypeVisibilityCustomizations, 
        gridViewVisibilityCustomizations, 
        GroupIndex,
        OrderPriority, 
        AllObjectTypesEnabled,
        SpecificObjectTypes.ToArray());
    }

    public bool? AllObjectTypesEnabled
    {
      get { return allObjectTypesEnabled; }
    }

    public ReadOnlyCollection<string> SpecificObjectTypes
    {
      get { return specificObjectTypes; }
    }
  }
}
