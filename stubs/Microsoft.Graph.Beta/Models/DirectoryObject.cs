// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.directoryObject; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class DirectoryObject : global::Microsoft.Graph.Beta.Models.Entity, IParsable
    {
        public DateTimeOffset? DeletedDateTime
        {
            get { return BackingStore.Get<DateTimeOffset?>("deletedDateTime"); }
            set { BackingStore.Set("deletedDateTime", value); }
        }

        public DirectoryObject() : base()
        {
            OdataType = "#microsoft.graph.directoryObject";
        }

        public static new DirectoryObject CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            var mappingValue = parseNode.GetChildNode("@odata.type")?.GetStringValue();
            // Only seven @odata.type values are mapped here; unlike the Microsoft Graph class,
            // others such as #microsoft.graph.device fall back to a plain DirectoryObject.
            return mappingValue switch
            {
                "#microsoft.graph.user" => new global::Microsoft.Graph.Beta.Models.User(),
                "#microsoft.graph.group" => new global::Microsoft.Graph.Beta.Models.Group(),
                "#microsoft.graph.servicePrincipal" => new global::Microsoft.Graph.Beta.Models.ServicePrincipal(),
                "#microsoft.graph.application" => new global::Microsoft.Graph.Beta.Models.Application(),
                "#microsoft.graph.organization" => new global::Microsoft.Graph.Beta.Models.Organization(),
                "#microsoft.graph.appRoleAssignment" => new global::Microsoft.Graph.Beta.Models.AppRoleAssignment(),
                "#microsoft.graph.directoryRole" => new global::Microsoft.Graph.Beta.Models.DirectoryRole(),
                _ => new DirectoryObject(),
            };
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "deletedDateTime", n => { DeletedDateTime = n.GetDateTimeOffsetValue(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteDateTimeOffsetValue("deletedDateTime", DeletedDateTime);
        }
    }
}
