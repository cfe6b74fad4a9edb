/*
 * Remotable front that returns the shared alias cache's uSNChanged value and copies of its
 * aliases.
 */
namespace Daldalio.Adaxes.Management;

using Daldalio.Remoting;

using IADM = Daldalio.Adaxes.Interop.Adsi.Management.IAdmAttributeAlias;

public class AttributeAliasProvider : MarshalByRefObjectBase, IAttributeAliasProvider
{
    public long GetUsnChanged() => AttributeAliasCache.Instance.GetUsnChanged();

    public IADM[] GetAliases() => AttributeAliasCache.Instance.GetAttributeAliases();

    /// <summary>
    /// Returning null gives no lifetime lease, so remoting never expires this object.
    /// </summary>
    public override object InitializeLifetimeService() => default!;
}
