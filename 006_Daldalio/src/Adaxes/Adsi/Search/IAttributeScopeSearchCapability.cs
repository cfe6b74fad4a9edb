/*
 * Optional search capability holding an attribute-scoped query string as a settable property.
 */
#nullable disable
namespace Daldalio.Adaxes.Adsi.Search;

internal interface IAttributeScopeSearchCapability
{
	string AttributeScopeQuery { get; set; }
}
