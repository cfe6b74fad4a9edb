/*
 * Formats the parts of an operation name (object, property and parameter names, values, relations,
 * separators and additional data) either as plain text or as XML markup. Callers get one variant
 * from Create and call the same abstract members, so the code that builds the text never branches
 * on the output kind. The plain variant leaves some parts unchanged and passes false to the
 * FormattedMessageUtils helpers. The XML variant passes true plus its own XmlEncoder, and it owns
 * that encoder until Dispose closes it, so a formatter should be disposed once the name is built.
 */
using System;

using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    internal abstract class OperationNameFormatter : IDisposable
    {
        /// <summary>
        /// Each subclass implements every member below, so the output format is chosen once, at
        /// construction, and not per call.
        /// </summary>
        public abstract string EncloseObjectName(string objectNameArg);
        public abstract string EnclosePropertyName(string propertyNameArg);
        public abstract string EncloseParameterName(string parameterNameArg);
        public abstract string EnclosePropertyValue(string propertyValueArg);
        public abstract string EncloseRelation(string relation);
        public abstract string GetSeparator();
        public abstract string EncloseOperationName(string operationName);
        public abstract string EncloseAdditionalData(string additionalData);
        public abstract string EncloseAdditionalDataGroup(string groupTitle, string groupData);
        public abstract ObjectNameFormattingOptions GetObjectNameFormattingOptions();
        public abstract string EscapeString(string text);

        #region IDisposable Members

        /// <summary>
        /// Standard dispose pattern: the virtual Dispose(bool) holds the cleanup, and the finalizer
        /// is suppressed because disposal already ran.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// The flag is the only input, so a true value always gives the XML variant and a false
        /// value the plain-string variant.
        /// </summary>
        public static OperationNameFormatter Create(bool formatForXml)
        {
            if (formatForXml)
            {
                return new XmlOperationNameFormatter();
            }
            return new PlainStringOperationNameFormatter();
        }

        /// <summary>
        /// Empty in the base class because only the XML variant holds a resource.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }

        /// <summary>
        /// Produces readable text: property names, operation names and escaped strings come back
        /// unchanged, and the other parts go through the helpers with the XML flag set to false.
        /// </summary>
        private class PlainStringOperationNameFormatter : OperationNameFormatter
        {
            public override string EncloseObjectName(string objectNameArg)
            {
                return FormattedMessageUtils.EncloseObjectName(objectNameArg, false);
            }
            public override string EnclosePropertyName(string propertyNameArg)
            {
                return propertyNameArg;
            }
            /// <summary>
            /// Parameter names use the property-name helper, so in plain text they are enclosed
            /// even though property names themselves are returned as given.
            /// </summary>
            public override string EncloseParameterName(string parameterNameArg)
            {
                return FormattedMessageUtils.EnclosePropertyName(parameterNameArg, false);
            }
            public override string EnclosePropertyValue(string propertyValueArg)
            {
                return FormattedMessageUtils.EnclosePropertyValue(propertyValueArg, false);
            }
            public override string EncloseRelation(string relation)
            {
                return FormattedMessageUtils.EncloseRelation(relation, false);
            }
            /// <summary>
            /// Plain output joins parts with a comma and a space, for example "a, b".
            /// </summary>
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

            public override string EscapeString(string text)
            {
                return text;
            }

            public override ObjectNameFormattingOptions GetObjectNameFormattingOptions()
            {
                // Plain names include the parent path and are wrapped in enclosing symbols instead
                // of XML markup.
                return ObjectNameFormattingOptions.IncludeParentPath | ObjectNameFormattingOptions.SurroundWithEnclosingSymbols;
            }
        }

        /// <summary>
        /// Produces XML fragments, passing true and the shared encoder to the helpers so values are
        /// encoded for markup.
        /// </summary>
        private class XmlOperationNameFormatter : OperationNameFormatter
        {
            /// <summary>
            /// Created in the constructor and set to null by Dispose, so it lives exactly as long
            /// as this formatter.
            /// </summary>
            private XmlEncoder xmlEncoder;

            public XmlOperationNameFormatter()
            {
                this.xmlEncoder = new XmlEncoder();
            }

            #region OperationNameFormatter Members

            public override string EncloseObjectName(string objectNameArg)
            {
                return FormattedMessageUtils.EncloseObjectName(objectNameArg, true, xmlEncoder);
            }


            public override string EnclosePropertyName(string propertyNameArg)
            {
                return FormattedMessageUtils.EnclosePropertyName(propertyNameArg, true, xmlEncoder);
            }

            public override string EncloseParameterName(string parameterNameArg)
            {
                return FormattedMessageUtils.EnclosePropertyName(parameterNameArg, true, xmlEncoder);
            }

            public override string EnclosePropertyValue(string propertyValueArg)
            {
                return FormattedMessageUtils.EnclosePropertyValue(propertyValueArg, true, xmlEncoder);
            }

            public override string EncloseRelation(string relation)
            {
                return FormattedMessageUtils.EncloseRelation(relation, true, xmlEncoder);
            }

            public override string GetSeparator()
            {
                // An empty element marks each boundary in XML, where the plain variant writes a
                // literal comma.
                return "<separator/>";
            }

            public override string EncloseOperationName(string operationName)
            {
                // Wraps the whole assembled operation name into a document, so the other parts are
                // expected to be formatted before this call.
                return FormattedMessageXml.BuildDocument(operationName);
            }

            public override string EncloseAdditionalData(string additionalData)
            {
                // Unlike the other XML members, this call passes no encoder.
                return FormattedMessageUtils.EncloseAdditionalData(additionalData, true);
            }

            public override string EncloseAdditionalDataGroup(string groupTitle, string groupData)
            {
                return FormattedMessageUtils.EncloseAdditionalDataGroup(groupTitle, groupData, true, xmlEncoder);
            }

            public override ObjectNameFormattingOptions GetObjectNameFormattingOptions()
            {
                // Both variants include the parent path; this one asks for XML output in place of
                // enclosing symbols.
                return ObjectNameFormattingOptions.IncludeParentPath | ObjectNameFormattingOptions.FormattedMessageXml;
            }

            public override string EscapeString(string text)
            {
                return FormattedMessageUtils.XmlEncode(text, xmlEncoder);
            }
            #endregion

            /// <summary>
            /// Closes the encoder once and then clears the field, so a second Dispose skips the
            /// close.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (disposing && xmlEncoder != null)
                {
                    xmlEncoder.Close();
                    xmlEncoder = null;
                }
            }
        }
    }
}
