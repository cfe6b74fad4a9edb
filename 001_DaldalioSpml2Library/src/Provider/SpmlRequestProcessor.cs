using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Daldalio.Spml2Library.Configuration;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Resources;
using Daldalio.Spml2Library.Transport;

namespace Daldalio.Spml2Library.Provider
{
    /// <summary>
    /// Performs the processing of SPML request messages.
    /// </summary>
    public class SpmlRequestProcessor
    {
        /// <summary>
        /// Built once when the type is first used, so the settings are read a single time and a
        /// configuration error surfaces as a type initialization failure on first access to
        /// Instance.
        /// </summary>
        private static readonly SpmlRequestProcessor instance = new SpmlRequestProcessor();

        private ISpmlMarshaller marshaller;

        private List<ISpmlExecutor> executors = new List<ISpmlExecutor>();

        private SpmlRequestProcessor()
        {
            // With no provider section the processor starts with no marshaller and no executors;
            // both must then be supplied in code before requests can be handled.
            if (SpmlSettingsSection.ReadOnlyInstance.Provider != null)
            {
                // A marshaller entry without a type is skipped rather than rejected, leaving the
                // marshaller unset.
                if (SpmlSettingsSection.ReadOnlyInstance.Provider.Marshaller != null && SpmlSettingsSection.ReadOnlyInstance.Provider.Marshaller.Type != null)
                {
                    InitObjectElement e = SpmlSettingsSection.ReadOnlyInstance.Provider.Marshaller;
                    try
                    {
                        // A configured type that does not implement the interface fails the cast
                        // and is reported as a configuration error naming both types.
                        this.marshaller = (ISpmlMarshaller)ConfigurableObjectFactory.CreateObject(e);
                    }
                    catch (InvalidCastException ex)
                    {
                        throw new System.Configuration.ConfigurationErrorsException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorTypeNotImplInterface, e.Type.AssemblyQualifiedName, typeof(ISpmlMarshaller).AssemblyQualifiedName), ex);
                    }
                }
                // Executors are created in configuration order, and that order decides which
                // executor answers first.
                foreach (InitObjectElement e in SpmlSettingsSection.ReadOnlyInstance.Provider.Executors)
                {
                    try
                    {
                        ISpmlExecutor executor = (ISpmlExecutor)ConfigurableObjectFactory.CreateObject(e);
                        this.executors.Add(executor);
                    }
                    catch (InvalidCastException ex)
                    {
                        // One bad executor entry aborts construction, so no partially filled
                        // executor list is ever kept.
                        throw new System.Configuration.ConfigurationErrorsException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorTypeNotImplInterface, e.Type.AssemblyQualifiedName, typeof(ISpmlExecutor).AssemblyQualifiedName), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        /// <value>The instance.</value>
        public static SpmlRequestProcessor Instance
        {
            get { return SpmlRequestProcessor.instance; }
        }

        /// <summary>
        /// Gets or sets the marshaller that will be used during the processing.
        /// </summary>
        /// <value>The marshaller instance.</value>
        /// <exception cref="ArgumentNullException">On attempt to set the value to null<c>null</c>.</exception>
        public ISpmlMarshaller Marshaller
        {
            get { return this.marshaller; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.marshaller = value;
            }
        }

        /// <summary>
        /// Gets the executors list.
        /// </summary>
        /// <value>The executors list.</value>
        /// <remarks>Executors are used in FIFO (First In First Out) order. On each request, the executors will be called sequentially in the order they were added to the list and the first non-empty response from the executor will be returned as a result.</remarks>
        public IList<ISpmlExecutor> Executors
        {
            // The live list is returned, so callers may add, remove or reorder executors; changes
            // affect every later request.
            get { return this.executors; }
        }

        /// <summary>
        /// Processes the specified request.
        /// </summary>
        /// <param name="requestElement">The SPML request element.</param>
        /// <returns>The <see cref="XmlElement"/> with the SPML response element.</returns>
        public XmlElement ProcessRequest(XmlElement requestElement)
        {
            if (requestElement == null)
            {
                throw new ArgumentNullException("requestElement");
            }
            // The response is built in a fresh document; only its root element is returned, still
            // owned by that document.
            using (XmlNodeReader requestReader = new XmlNodeReader(requestElement))
            {
                XmlDocument responseDoc = new XmlDocument();
                using (XmlWriter responseWriter = responseDoc.CreateNavigator().AppendChild())
                {
                    this.ProcessRequest(requestReader, responseWriter);
                    // Flushing before the writer is disposed makes sure the document element
                    // exists when it is read below.
                    responseWriter.Flush();
                }
                return responseDoc.DocumentElement;
            }
        }

        /// <summary>
        /// Processes the specified request.
        /// </summary>
        /// <param name="requestReader">The input stream with SPML request message.</param>
        /// <param name="responseWriter">The output stream to write response to.</param>
        public void ProcessRequest(XmlReader requestReader, XmlWriter responseWriter)
        {
            if (requestReader == null)
            {
                throw new ArgumentNullException("requestReader");
            }
            if (responseWriter == null)
            {
                throw new ArgumentNullException("responseWriter");
            }
            // Deserialization, execution and serialization run in this order; an exception in any
            // step stops the rest, so nothing is written on failure.
            Request request = this.DeserializeRequest(requestReader);
            Response response = this.ProcessRequest(request);
            this.SerializeResponse(response, responseWriter);
        }

        /// <summary>
        /// Processes the specified request.
        /// </summary>
        /// <param name="request">The input request.</param>
        /// <returns>Returns <see cref="Response"/> object.</returns>
        /// <exception cref="ArgumentNullException">On attempt to pass <c>null</c>.</exception>
        /// <exception cref="TransportSpml2Exception">If no executor was able to process the request.</exception>
        public Response ProcessRequest(Request request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            // The first executor returning a non-null response wins; later executors are not
            // called. A null return means "not handled here".
            foreach (ISpmlExecutor executor in this.executors)
            {
                Response response = executor.Execute(request);
                if (response != null)
                {
                    return response;
                }
            }
            // Reached when the list is empty or every executor returned null.
            throw new TransportSpml2Exception(Strings.ErrorUnknownRequest);
        }

        private Request DeserializeRequest(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            this.EnsureMarshallerIsSet();
            // The cast fails if the marshaller produces something that is not a Request.
            return (Request)this.marshaller.DeserializeObject(reader);
        }

        protected void SerializeResponse(Response response, XmlWriter outputWriter)
        {
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }
            if (outputWriter == null)
            {
                throw new ArgumentNullException("outputWriter");
            }
            // Checked at call time because the marshaller can be left unset by configuration.
            this.EnsureMarshallerIsSet();
            this.marshaller.SerializeObject(response, outputWriter);
        }

        private void EnsureMarshallerIsSet()
        {
            if (this.marshaller == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorMarshallerIsNotSpecifiedTemplate, "Marshaller", "Configure"));
            }
        }
    }
}
