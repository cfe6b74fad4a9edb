using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ValueReferences {
  /// <summary>
  /// Provides tools to construct and parse value references.
  /// </summary>
  /// <csdk-class-id>15E171B9-2E61-409E-8F87-DFA3F31F25F5</csdk-class-id>
  [Guid("0478BFF0-7F31-4E57-B3ED-B8D859ADF2BD")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IAdmValueReferenceBuilder {
    /// <summary>
    /// The name of the property the value of which should be used.
    /// </summary>
    /// <value>The name of the property.</value>
    string PropertyName { get; set; }
    /// <summary>
    /// The type of formatting to apply to the value.
    /// </summary>
    /// <value>
    /// The primary format used when generating values.
    /// </value>
    /// <remarks>
    /// <para>
    /// Results of the formatting can be modified with one of the following types of modifications:<br/>
    /// by specifying <see cref="ValueReferenceTextCase"/> and/or <see cref="ValueReferenceTextModifications"/>.
    /// </para>
    /// </remarks>
    string Format { get; set; }
    /// <summary>
    /// Text case formatting.
    /// </summary>
    /// <value>The text case formatting. The default value is <see cref="ValueReferenceTextCase.AsIs"/>.</value>
    /// <remarks>
    /// <para>
    /// Specifies the case of the value of the property. For string-valued properties,
    /// the value of the property can be output in lowercase or uppercase characters.
    /// </para>
    /// </remarks>
    ValueReferenceTextCase TextCase { get; set; }
    /// <summary>
    /// Text formatting.
    /// </summary>
    /// <value>The text formatting.</value>
    /// <remarks>
    /// <para>
    /// Specifies the number of characters to use and what character to add if the
    /// value is shorter than the needed number of characters (padding character).
    /// </para>
    /// </remarks>
    ValueReferenceTextModifications TextModifications { get; set; }
    /// <summary>
    /// Operations on dates.
    /// </summary>
    /// <value>Operations on dates.</value>
    /// <remarks>
    /// <para>
    /// Specifies operations on dates in generated values.
    /// </para>
    /// </remarks>
    ValueReferenceDateModifications DateModifications { get; set; }
    /// <summary>
    /// Specifies whether the date should be converted to UTC.
    /// </summary>
    bool ConvertDateToUtc { get; set; }
    /// <summary>
    /// Builds a string based on the settings specified by the other properties and methods.
    /// </summary>
    /// <returns>A value reference.</returns>
    string Build();
    /// <summary>
    /// Parses a value reference string to retrieve usable components.
    /// </summary>
    /// <param name="valueReferenceArg">Value reference.</param>
    void Parse(string valueReferenceArg);
  }
}
