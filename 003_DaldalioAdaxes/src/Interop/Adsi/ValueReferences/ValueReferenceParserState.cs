/*
 * Lists the states of a value-reference parser, from plain text through property name, case,
 * format, text and date modifiers and time zone to the end. Members take implicit values 0 to 20
 * in declaration order, so reordering them changes the numbers COM clients see.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ValueReferences {
    /// <summary>
    /// Describes state in which the parser is.
    /// </summary>
    /// <csdk-class-id>E45BF966-56A6-48e4-BE8A-A79DD9707521</csdk-class-id>
    [ComVisible(true)]
  public enum ValueReferenceParserState {
    Text,
    WaitPropertyName,
    PropertyName,
    WaitTextCaseOrFormat,
    WaitTextCase,
    WaitFormat,
    TextCase,
    WaitFormatOperator,
    Format,
    WaitTextModification,
    TextModificationLength,
    TextModificationPaddingChar,
    WaitPaddingCharEscaping,
    WaitDateModificationOperator,
    WaitDateModificationValue,
    DateModificationValue,
    WaitDateModificationSetTime,
    DateModificationSetTime,
    WaitDateModificationTimeZone,
    DateModificationTimeZone,
    WaitEnd,
  }
}
