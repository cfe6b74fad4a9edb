// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.directoryRole; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class DirectoryRole : global::Microsoft.Graph.Beta.Models.DirectoryObject, IParsable
    {
        public string DisplayName
        {
            get { return BackingStore.Get<string>("displayName"); }
            set { BackingStore.Set("displayName", value); }
        }

        public string RoleTemplateId
        {
            get { return BackingStore.Get<string>("roleTemplateId"); }
            set { BackingStore.Set("roleTemplateId", value); }
        }

        public DirectoryRole() : base()
        {
            OdataType = "#microsoft.graph.directoryRole";
        }

        public static new DirectoryRole CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new DirectoryRole();
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "displayName", n => { DisplayName = n.GetStringValue(); } },
                { "roleTemplateId", n => { RoleTemplateId = n.GetStringValue(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteStringValue("displayName", DisplayName);
            writer.WriteStringValue("roleTemplateId", RoleTemplateId);
        }
    }
}
