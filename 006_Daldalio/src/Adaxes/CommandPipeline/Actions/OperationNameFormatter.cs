/*
 * Builds the pieces of an operation name in one of two output styles: formatted-message XML or
 * plain text. Create picks the style, and callers then use the same instance to enclose object
 * names, property names, parameter names, values, additional data and separators. It also supplies
 * the object-name formatting options and string escaping that match the chosen style. Only the XML
 * variant holds a resource, an XmlEncoder shared by its calls, so instances should be disposed
 * when formatting ends.
 */
namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    using System;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Abstract formatter whose overrides decide how each piece of text is marked up; code that
    /// builds a name can stay style-agnostic by calling only these members.
    /// </summary>
    internal abstract class OperationNameFormatter : IDisposable
    {
        public abstract string EncloseObjectName(string objectNameArg);

        public abstract string EnclosePropertyName(string propertyNameArg);

        public abstract string EncloseParameterName(string parameterNameArg);

        public abstract string EnclosePropertyValue(string propertyValueArg);

        public abstract string GetSeparator();

        public abstract string EncloseOperationName(string operationName);

        public abstract string EncloseAdditionalData(string additionalData);

        public abstract string EncloseAdditionalDataGroup(string groupTitle, string groupData);

        public abstract ObjectNameFormattingOptions GetObjectNameFormattingOptions();

        public abstract string EscapeString(string text);

        /// <summary>
        /// Standard dispose pattern: the virtual Dispose(bool) does the work, and the finalizer is
        /// suppressed because no finalizer-only cleanup is needed afterwards.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// True yields the XML formatter, false the plain-text one; the cast only gives the
        /// conditional expression a common type.
        /// </summary>
        public static OperationNameFormatter Create(bool formatForXml)
        {
            return formatForXml ?
                new XmlOperationNameFormatter() : (OperationNameFormatter)new PlainStringOperationNameFormatter();
        }

        /// <summary>
        /// The base holds nothing to release; subclasses override this and call it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Emits formatted-message XML: each Enclose call passes true and the shared encoder to
        /// FormattedMessageUtils, and the whole operation name becomes an XML document.
        /// </summary>
        private sealed class XmlOperationNameFormatter : OperationNameFormatter
        {
            /// <summary>
            /// One encoder is reused by every call on this instance and released in Dispose, so no
            /// call may follow disposal.
            /// </summary>
            private XmlEncoder xmlEncoder = new XmlEncoder();

            public override string EncloseObjectName(string objectNameArg)
            {
                return FormattedMessageUtils.EncloseObjectName(objectNameArg, true, this.xmlEncoder);
            }

            public override string EnclosePropertyName(string propertyNameArg)
            {
                return FormattedMessageUtils.EnclosePropertyName(propertyNameArg, true, this.xmlEncoder);
            }

            /// <summary>
            /// Parameter names get the same XML markup as property names.
            /// </summary>
            public override string EncloseParameterName(string parameterNameArg)
            {
                return FormattedMessageUtils.EnclosePropertyName(parameterNameArg, true, this.xmlEncoder);
            }

            public override string EnclosePropertyValue(string propertyValueArg)
            {
                return FormattedMessageUtils.EnclosePropertyValue(propertyValueArg, true, this.xmlEncoder);
            }

            /// <summary>
            /// A separator element here, where the plain-text variant returns a comma and a space.
            /// </summary>
            public override string GetSeparator()
            {
                return "<separator/>";
            }

            /// <summary>
            /// Wraps the finished operation name into a complete formatted-message document, so it
            /// is applied to the assembled text rather than to single parts.
            /// </summary>
            public override string EncloseOperationName(string operationName)
            {
                return FormattedMessageXml.BuildDocument(operationName);
            }

            public override string EncloseAdditionalData(string additionalData)
            {
                return FormattedMessageUtils.EncloseAdditionalData(additionalData, true);
            }

            public override string EncloseAdditionalDataGroup(string groupTitle, string groupData)
            {
                return FormattedMessageUtils.EncloseAdditionalDataGroup(groupTitle, groupData, true, this.xmlEncoder);
            }

            public override ObjectNameFormattingOptions GetObjectNameFormattingOptions()
            {
                return
                    ObjectNameFormattingOptions.IncludeParentPath |
                    ObjectNameFormattingOptions.FormattedMessageXml;
            }

            public override string EscapeString(string text)
            {
                return FormattedMessageUtils.XmlEncode(text, this.xmlEncoder);
            }

            /// <summary>
            /// Nulling the encoder after Close makes a second Dispose a no-op.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (disposing && this.xmlEncoder != null)
                {
                    this.xmlEncoder.Close();
                    this.xmlEncoder = null;
                }
            }
        }

        /// <summary>
        /// Produces readable text without markup; it needs no encoder, so disposing it does
        /// nothing.
        /// </summary>
        private sealed class PlainStringOperationNameFormatter : OperationNameFormatter
        {
            public override string EncloseObjectName(string objectNameArg)
            {
                return FormattedMessageUtils.EncloseObjectName(objectNameArg, false);
            }

            public override string EnclosePropertyName(string propertyNameArg)
            {
                // Property names are returned unchanged, whereas parameter names below still go
                // through EnclosePropertyName with false.
                return propertyNameArg;
            }

            public override string EncloseParameterName(string parameterNameArg)
            {
                return FormattedMessageUtils.EnclosePropertyName(parameterNameArg, false);
            }

            public override string EnclosePropertyValue(string propertyValueArg)
            {
                return FormattedMessageUtils.EnclosePropertyValue(propertyValueArg, false);
            }

            public override string GetSeparator()
            {
                return ", ";
            }

            public override string EncloseOperationName(string operationName)
            {
                return operationName;
            }

            public override string EncloseAdditionalData(string additionalData)
            {
                return FormattedMessageUtils.EncloseAdditionalData(additionalData, false);
            }

            public override string EncloseAdditionalDataGroup(string groupTitle, string groupData)
            {
                return FormattedMessageUtils.EncloseAdditionalDataGroup(groupTitle, groupData, false, null);
            }

            /// <summary>
            /// Matches the XML variant's IncludeParentPath but asks for enclosing symbols instead
            /// of XML output.
            /// </summary>
            public override ObjectNameFormattingOptions GetObjectNameFormattingOptions()
            {
                return
                    ObjectNameFormattingOptions.IncludeParentPath |
                    ObjectNameFormattingOptions.SurroundWithEnclosingSymbols;
            }

            /// <summary>
            /// Plain text is returned as is, without escaping.
            /// </summary>
            public override string EscapeString(string text)
            {
                return text;
            }
        }
    }
}
