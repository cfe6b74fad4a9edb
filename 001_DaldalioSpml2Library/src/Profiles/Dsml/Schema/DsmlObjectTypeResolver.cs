using System;

using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml.Schema {
  /// <summary>
  ///   A custom resolver of <see cref="Type"/>s that sets
  ///   <see cref="RawDsmlSchema"/> to correspond to
  ///   dsml:schema element.
  /// </summary>
  public class DsmlObjectTypeResolver : ObjectTypeResolver {
    /// <summary>
    ///   The value of the <see cref="Daldalio.Spml2Library.Messages.Core.SchemaEntityRef.EntityNamespace"/>
    ///   of a schema that is to be mapped to <see cref="RawDsmlSchema"/>.
    /// </summary>
    public const string DsmlNamespaceUri =
      "urn:oasis:names:tc:SPML:2:0:DSML";

    /// <summary>
    ///   The value of the <see cref="Daldalio.Spml2Library.Messages.Core.SchemaEntityRef.EntityName"/>
    ///   of a schema that is to be mapped to <see cref="RawDsmlSchema"/>.
    /// </summary>
    public const string DsmlSchemaXmlName = "schema";

    /// <summary>
    ///   Resolves the default <see cref="Type"/>
    ///   of the <see cref="Messages.Core.Schema.Entity"/> with the given name
    ///   and namespace URI.
    /// </summary>
    /// <param name="name">
    ///   <para>
    ///     The name of the XML element which represents the schema entity
    ///     whose type is to be resolved.
    ///   </para>
    /// </param>
    /// <param name="namespaceUri">
    ///   <para>
    ///     Namespace URI of the XML element which represents the schema entity
    ///     whose type is to be resolved.
    ///   </para>
    /// </param>
    /// <returns>
    ///   <para>
    ///     The type of the <see cref="Messages.Core.Schema.Entity"/> with the
    ///     given name and namespace URI if the value of
    ///		<paramref name="namespaceUri"/> is equal to <see cref="DsmlNamespaceUri"/>
    ///		and the value of <paramref name="name"/> is equal to
    ///		<see cref="DsmlSchemaXmlName"/>, <c>null</c>  if
    ///     the value of <paramref name="namespaceUri"/> is not equal to
    ///     <see cref="DsmlNamespaceUri"/> or the value of <paramref name="name"/>
    ///     is not equal to <see cref="DsmlSchemaXmlName"/>.
    ///   </para>
    ///   <note>
    ///     If <c>null</c> is returned, then the resolving will be performed
    ///     by the next resolver in a chain.
    ///   </note>
    /// </returns>
    /// <exception cref="ArgumentException">
    ///   <para>
    ///     The value of <paramref name="name"/> is <c>null</c> or an empty
    ///     string (&quot;&quot;).
    ///   </para>
    ///   <para>- or -</para>
    ///   <para>
    ///     The value of <paramref name="namespaceUri"/> is <c>null</c> or an
    ///     empty string (&quot;&quot;).
    ///   </para>
    /// </exception>
    public override Type Resolve(string name, string namespaceUri) {
      // Both arguments must be non-empty. Null is not a valid "no match" input here.
      ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
      ExceptionHelper.ThrowIfNullOrEmpty(namespaceUri, "namespaceUri");

      // Both the namespace and the element name are compared ignoring case. So a differently cased
      // namespace URI or element name still maps to RawDsmlSchema.
      if (!StringComparer.OrdinalIgnoreCase.Equals(DsmlNamespaceUri,
        namespaceUri)) {
        // Returning null means this resolver does not handle the element, and the resolving is
        // left to the next resolver in the chain.
        return null;
      }

      if (!StringComparer.OrdinalIgnoreCase.Equals(DsmlSchemaXmlName, name)) {
        return null;
      }

      return dsmlSchemaType;
    }

    /// <summary>
    /// The Type object is looked up once and cached, so every call returns the same instance.
    /// </summary>
    private static readonly Type dsmlSchemaType = typeof(RawDsmlSchema);
  }
}
