// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.appRoleAssignment; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class AppRoleAssignment : global::Microsoft.Graph.Beta.Models.DirectoryObject, IParsable
    {
        public Guid? AppRoleId
        {
            get { return BackingStore.Get<Guid?>("appRoleId"); }
            set { BackingStore.Set("appRoleId", value); }
        }

        public AppRoleAssignment() : base()
        {
            OdataType = "#microsoft.graph.appRoleAssignment";
        }

        public static new AppRoleAssignment CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new AppRoleAssignment();
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "appRoleId", n => { AppRoleId = n.GetGuidValue(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteGuidValue("appRoleId", AppRoleId);
        }
    }
}
