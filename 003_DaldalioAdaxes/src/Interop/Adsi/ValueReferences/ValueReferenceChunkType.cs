using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ValueReferences {
    /// <summary>
    /// Describes token types.
    /// </summary>
    /// <csdk-class-id>48E3B2AC-2AC5-47CA-864A-574162998CFE</csdk-class-id>
    [ComVisible(true)]
  public enum ValueReferenceChunkType {
    /// <summary>
    /// Plain text.
    /// </summary>
    Text,
        /// <summary>
    /// A character delimiting text.
    /// </summary>
    StartEndChar,
        /// <summary>
    /// Name of a property.
    /// </summary>
    PropertyName,
        /// <summary>
    /// Delimiter of format.
    /// </summary>
    FormatDelimiter,
        /// <summary>
    /// Single format token.
    /// </summary>
    FormatValue,
        /// <summary>
    /// Format start token.
    /// </summary>
    FormatValueStart,
        /// <summary>
    /// Format end token.
    /// </summary>
    FormatValueEnd,
        /// <summary>
    /// Text case modification token.
    /// </summary>
    TextCase,
        /// <summary>
    /// Text formatting delimiter.
    /// </summary>
    TextModificationDelimiter,
        /// <summary>
    /// Text length token.
    /// </summary>
    TextModificationLength,
        /// <summary>
    /// Text padding character token.
    /// </summary>
    TextModificationPaddingChar,
        /// <summary>
    /// Operator of datetime modifications token.
    /// </summary>
    DateModificationOperator,
        /// <summary>
    /// Datetime modification value token.
    /// </summary>
    DateModificationValue,
        /// <summary>
    /// Datetime modification value type token.
    /// </summary>
    DateModificationValueType,
        /// <summary>
    /// Datetime modification time token.
    /// </summary>
    DateModificationTime,
        /// <summary>
    /// Datetime time zone token.
    /// </summary>
    DateTimeZone,
        /// <summary>
    /// Error token.
    /// </summary>
    Error,
  }
}
