/*
 * Round-trips SPML messages through SimpleSpmlMarshaller. An add request carrying a DSML attribute
 * is serialized to a string, its XML is checked against the SPML 2.0 and DSML namespaces, and it
 * is read back and compared field by field. A second test checks that an omitted batch onError
 * reads back as Exit and that a numeric boolean in a status request reads as true. The collection
 * attribute groups this class with other tests that share registrations, so xUnit does not run
 * them in parallel.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Messages.Async;
using Daldalio.Spml2Library.Messages.Batch;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Profiles;
using Daldalio.Spml2Library.Profiles.Dsml;
using Xunit;

namespace Security.Tests.Spml2Library
{
    /// <summary>
    /// An SPML request goes through the library's own marshaller into the XML of the
    /// standard and back.
    /// </summary>
    [Collection(SpmlWebService.SpmlWebServiceStartTests.SharedRegistrations)]
    public class SpmlMarshallingTests
    {
        /// <summary>
        /// Namespace URIs of the SPML 2.0 core and DSML 2.0 core elements.
        /// </summary>
        private const string Spml = "urn:oasis:names:tc:SPML:2:0";
        private const string Dsml = "urn:oasis:names:tc:DSML:2:0:core";

        [Fact]
        public void AddRequest_MarshalsToSpmlXml_AndReadsBack()
        {
            // Registration goes to the ObjectFactory singleton and outlives this test, which is
            // why the class joins the shared collection.
            ObjectFactory.Instance.RegisterProfileRegistrar(new DsmlProfileRegistrar());

            var data = new Extensible();
            data.OpenContentElements.Add(new DsmlAttribute("cn", new DsmlValue("John Smith")));
            var request = new AddRequest(new PsoIdentifier("OU=Sales,DC=example,DC=com"), data, "target1")
            {
                PsoId = new PsoIdentifier("CN=John Smith,OU=Sales,DC=example,DC=com"),
                RequestId = "req-1",
            };

            var marshaller = new SimpleSpmlMarshaller();
            var xml = new StringBuilder();
            // Disposing the writer flushes its output into the builder before the builder is read.
            using (var writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                marshaller.SerializeObject(request, writer);
            }

            XElement root = XElement.Parse(xml.ToString());
            XNamespace spml = Spml;
            Assert.Equal(spml + "addRequest", root.Name);
            Assert.Equal("req-1", (string)root.Attribute("requestID"));
            Assert.Equal("target1", (string)root.Attribute("targetID"));
            Assert.Equal("CN=John Smith,OU=Sales,DC=example,DC=com", (string)root.Element(spml + "psoID").Attribute("ID"));
            Assert.Equal("OU=Sales,DC=example,DC=com", (string)root.Element(spml + "containerID").Attribute("ID"));
            // Single requires exactly one child under data: the DSML attr element built from the
            // open content.
            XElement attr = root.Element(spml + "data").Elements().Single();
            Assert.Equal(XName.Get("attr", Dsml), attr.Name);
            Assert.Equal("cn", (string)attr.Attribute("name"));

            object readBack;
            using (var reader = XmlReader.Create(new StringReader(xml.ToString())))
            {
                readBack = marshaller.DeserializeObject(reader);
            }

            var back = Assert.IsType<AddRequest>(readBack);
            Assert.Equal(request.PsoId, back.PsoId);
            Assert.Equal(request.ContainerId, back.ContainerId);
            Assert.Equal("target1", back.TargetId);
            Assert.Equal("req-1", back.RequestId);
            var backAttr = Assert.IsType<DsmlAttribute>(back.Data.OpenContentElements.Single());
            // The read-back attribute must be equal by value to a newly built one, not merely the
            // same type.
            Assert.Equal(new DsmlAttribute("cn", new DsmlValue("John Smith")), backAttr);
        }

        [Fact]
        public void BatchDefaultAndNumericBoolean_ReadBackAsTheStandardMeansThem()
        {
            var marshaller = new SimpleSpmlMarshaller();

            // onError="exit" is the standard's default, so it is left out and must read back as Exit.
            var batch = new BatchRequest(new List<Request>());
            var xml = new StringBuilder();
            using (var writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                marshaller.SerializeObject(batch, writer);
            }
            using (var reader = XmlReader.Create(new StringReader(xml.ToString())))
            {
                Assert.Equal(OnError.Exit, Assert.IsType<BatchRequest>(marshaller.DeserializeObject(reader)).OnError);
            }

            // "1" is an XML Schema boolean.
            const string status = "<statusRequest xmlns='urn:oasis:names:tc:SPML:2:0:async' asyncRequestID='a-1' returnResults='1'/>";
            using (var reader = XmlReader.Create(new StringReader(status)))
            {
                // ReturnResults must come back true from the digit form, not only from the word
                // true.
                Assert.True(Assert.IsType<StatusRequest>(marshaller.DeserializeObject(reader)).ReturnResults);
            }
        }
    }
}
