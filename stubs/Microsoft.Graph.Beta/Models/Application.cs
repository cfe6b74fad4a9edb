// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.application; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    /// <summary>
    /// A directory object with a display name and password credentials, kept in the backing store.
    /// Unlike the Microsoft Graph class, keys such as appId or signInAudience get no property or
    /// deserializer here, so they are neither parsed into typed values nor serialized.
    /// </summary>
    public class Application : global::Microsoft.Graph.Beta.Models.DirectoryObject, IParsable
    {
        public string DisplayName
        {
            get { return BackingStore.Get<string>("displayName"); }
            set { BackingStore.Set("displayName", value); }
        }

        public List<global::Microsoft.Graph.Beta.Models.PasswordCredential> PasswordCredentials
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.PasswordCredential>>("passwordCredentials"); }
            set { BackingStore.Set("passwordCredentials", value); }
        }

        public Application() : base()
        {
            OdataType = "#microsoft.graph.application";
        }

        public static new Application CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new Application();
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "displayName", n => { DisplayName = n.GetStringValue(); } },
                { "passwordCredentials", n => { PasswordCredentials = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.PasswordCredential>(global::Microsoft.Graph.Beta.Models.PasswordCredential.CreateFromDiscriminatorValue)?.ToList(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteStringValue("displayName", DisplayName);
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.PasswordCredential>("passwordCredentials", PasswordCredentials);
        }
    }
}
