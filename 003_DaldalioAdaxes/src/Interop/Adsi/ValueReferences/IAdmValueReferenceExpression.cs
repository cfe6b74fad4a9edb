using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Interop.Adsi.ValueReferences {
  /// <summary>
  /// Used to work with <see cref="IADsPropertyValue2.AdmValueReferenceExpression"/>.
  ///  Allow binding between value components and value references inside of the expression.
  /// </summary>
  /// <csdk-class-id>64A2FFC7-C802-4EFD-B0DA-1C7297AC5AEF</csdk-class-id>
  [Guid("C9132819-7206-43D7-AFA1-1878D6FE1CF1")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [CLSCompliant(false)]
  public interface IAdmValueReferenceExpression {
    /// <summary>
    /// Parses an expression and fills internal cache of <see cref="IAdmValueReferenceBuilder"/>
    /// objects.
    /// </summary>
    /// <param name="expressionArg">Expression to be parsed.</param>
    /// <returns>
    /// Array of 32-bit unsigned integers (p array) representing bindings between value parts
    /// and value references.
    /// </returns>
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI4)]
    uint[] ParseExpression(string expressionArg);
    /// <summary>
    /// Returns a list of all value references.
    /// </summary>
    /// <param name="resultSizeArg">Number of elements received in the output parameter <paramref name="infoArg"/>.</param>
    /// <param name="infoArg">
    /// Array of <see cref="ValueReferenceInfo"/> structures that contain information that
    /// describes value references.
    /// </param>
    /// <remarks>
    /// <para>
    /// Subsequent calls of <see cref="InsertValueReferenceAt"/>,
    /// <see cref="UpdateValueReferenceAt"/> or <see cref="RemoveValueReferenceByIndex"/> can
    /// change the sequence of results.
    /// </para>
    /// </remarks>
    void GetValueReferences(
        out int resultSizeArg,
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)]
        out ValueReferenceInfo[] infoArg);
    /// <summary>
    /// Inserts a new value reference at a specified position in a list of value references.
    /// </summary>
    /// <param name="positionArg">
    /// Position where a new value reference is to be inserted.<br/>
    /// Zero-based index.<br/>
    /// If insertion succeeded, this parameter is assigned to index of the inserted value reference.
    /// </param>
    /// <param name="valueReferenceArg">A value of the value reference to be inserted.</param>
    /// <returns>
    /// Array of 32-bit unsigned integers (p array) representing updated bindings
    /// between value parts and value references, in the same format as returned by
    /// the <see cref="ParseExpression"/> method.
    /// </returns>
    /// <remarks>
    /// <para>
    /// Subsequent calls of <see cref="UpdateValueReferenceAt"/> or
    /// <see cref="RemoveValueReferenceByIndex"/> may change value of output parameter
    /// <paramref name="positionArg"/> of the original method called and result of <see cref="GetValueReferences"/> method.
    /// </para>
    /// </remarks>
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI4)]
    uint[] InsertValueReferenceAt(
        [In, Out]
        ref int positionArg,
        string valueReferenceArg);
    /// <summary>
    /// Sets value of an existing value reference.
    /// </summary>
    /// <param name="positionArg">Zero-based index of the value reference to be updated.</param>
    /// <param name="valueReferenceArg">New value of the value reference to be updated.</param>
    /// <returns>
    /// Array of 32-bit unsigned integers (p array) representing bindings between value parts
    /// and value references, in the same format as returned by the <see cref="ParseExpression"/> method.
    /// </returns>
    /// <remarks>
    /// <para>
    /// Subsequent calls of <see cref="InsertValueReferenceAt"/> or
    /// <see cref="RemoveValueReferenceByIndex"/> may change result of <see cref="GetValueReferences"/>
    /// method.
    /// </para>
    /// </remarks>
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI4)]
    uint[] UpdateValueReferenceAt(int positionArg, string valueReferenceArg);
    /// <summary>
    /// Removes a value reference and corresponding value part from cache.
    /// </summary>
    /// <param name="indexArg">Zero-based index of the value reference to be removed.</param>
    /// <returns>
    /// Array of 32-bit unsigned integers (p array) representing updated bindings between
    /// value parts and value references, in the same format as returned by the <see cref="ParseExpression"/> method.
    /// </returns>
    /// <remarks>
    /// <para>
    /// Subsequent calls of <see cref="InsertValueReferenceAt"/> and
    /// <see cref="UpdateValueReferenceAt"/> may change result of <see cref="GetValueReferences"/>
    /// method.
    /// </para>
    /// </remarks>
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI4)]
    uint[] RemoveValueReferenceByIndex(int indexArg);
    /// <summary>
    /// Returns value of the current expression. This method can be used to update
    /// value of an <see cref="IADsPropertyValue2"/> object based on this interface.
    /// </summary>
    /// <returns>Value of the value expression.</returns>
    string GetAsString();
  }
}
