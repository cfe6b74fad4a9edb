// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.macOSCustomAppConfiguration; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class MacOSCustomAppConfiguration : global::Microsoft.Graph.Beta.Models.DeviceConfiguration, IParsable
    {
        public byte[] ConfigurationXml
        {
            get { return BackingStore.Get<byte[]>("configurationXml"); }
            set { BackingStore.Set("configurationXml", value); }
        }

        public MacOSCustomAppConfiguration() : base()
        {
            OdataType = "#microsoft.graph.macOSCustomAppConfiguration";
        }

        public static new MacOSCustomAppConfiguration CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new MacOSCustomAppConfiguration();
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "configurationXml", n => { ConfigurationXml = n.GetByteArrayValue(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteByteArrayValue("configurationXml", ConfigurationXml);
        }
    }
}
