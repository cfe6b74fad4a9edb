using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Interop.Adsi.ValueReferences {
  /// <csdk-class-id>DF60A171-5B7B-4A1F-936B-91E59FF03413</csdk-class-id>
  [Guid("A586203B-1B32-4E41-8DF6-6441EF27E0B0")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IAdmValueReferenceResolver {
    /// <summary>
    /// The GUID that means unresolved value. Any property that is valorized with this
    /// special GUID has to be considered dirty. The subsequent call of <see cref="ResolveAllValueReferences"/>
    /// method will replace this value.
    /// </summary>
    string UnresolvedValueGuid { get; }
    /// <summary>
    /// Must be called before any resolve method; it fixes the object class, value templates,
    /// aliases, service context and directory types that later resolution works from.
    /// </summary>
    void Init(
        string objectClassArg,
        IAdmKeyValuePair[] valueTemplatesArg,
        IAdmAttributeAlias[] aliasesArg,
        IAdmServiceContext contextArg,
        DirectoryTypes directoryTypesArg);
    /// <summary>
    /// Returns the templates whose references form a cycle, so they can be reported instead of
    /// resolved.
    /// </summary>
    IAdmKeyValuePair[] GetCircularReferences();
    /// <summary>
    /// Resolves every template against the given property list and returns the resulting
    /// property/value pairs.
    /// </summary>
    IAdmKeyValuePair[] ResolveAllValueReferences(IADsPropertyList propertyListArg);
    /// <summary>
    /// Same as ResolveAllValueReferences, but reads the source values from an object rather than a
    /// property list.
    /// </summary>
    IAdmKeyValuePair[] ResolveAllValueReferences2(IAdmTop admObjectArg);
    /// <summary>
    /// Returns the templates whose references cannot be resolved.
    /// </summary>
    IAdmKeyValuePair[] GetInvalidValueReferences();
    /// <summary>
    /// Re-resolves only the templates that depend on the given property value; updateValueItselfArg
    /// also regenerates that property's own value.
    /// </summary>
    IAdmKeyValuePair[] ResolveDependentValueReferences(
        string propertyNameArg,
        int valueIndexArg,
        bool updateValueItselfArg,
        IADsPropertyList propertyListArg);
    /// <summary>
    /// Stops templates from regenerating this property, for example after it has been edited by
    /// hand; EnableValueGenerationForProperty undoes this.
    /// </summary>
    void DisableValueGenerationForProperty(string propertyNameArg);
    void EnableValueGenerationForProperty(string propertyNameArg);
  }
}
