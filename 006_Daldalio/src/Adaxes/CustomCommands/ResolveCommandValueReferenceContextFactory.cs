/*
 * Supplies value-reference resolution contexts built around one command target object, for use by
 * the custom command parameter helper.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.CustomCommands
{
  internal class ResolveCommandValueReferenceContextFactory :IResolveValueReferenceContextFactory
  {
    readonly Daldalio.Adaxes.Interop.Adsi.IAdmTop targetObject;

    public ResolveCommandValueReferenceContextFactory(Daldalio.Adaxes.Interop.Adsi.IAdmTop targetObject)
    {
      this.targetObject = targetObject;
    }
    #region IResolveValueReferenceContextFactory Members

    /// <summary>
    /// Resolution is possible only when a target object was supplied.
    /// </summary>
    public bool CanResolveValueReferences()
    {
      return targetObject != null;
    }

    public ResolveValueReferenceContext CreateContext()
    {
      // The alias resolver receives the target through "as", but the value retriever uses a direct
      // cast, so a target that is not an IAdmObject throws InvalidCastException.
      var aliasResolver = Utils.ValueReferences.PropertyListAliasResolver.Create(targetObject as IAdmObject);
      var valueRetriever = new AdmObjectPropertyValueRetriever((IAdmObject)targetObject);
      // Property syntax comes from the service directory schema, not from the target object.
      var syntaxDetector = new Utils.ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema);

      ResolveValueReferenceContext context = 
        new ResolveValueReferenceContext(aliasResolver, valueRetriever, syntaxDetector);

      return context;
    }

    #endregion
  }
}
