// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.servicePrincipal; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class ServicePrincipal : global::Microsoft.Graph.Beta.Models.DirectoryObject, IParsable
    {
        public string AppDisplayName
        {
            get { return BackingStore.Get<string>("appDisplayName"); }
            set { BackingStore.Set("appDisplayName", value); }
        }

        public string AppId
        {
            get { return BackingStore.Get<string>("appId"); }
            set { BackingStore.Set("appId", value); }
        }

        public string PreferredSingleSignOnMode
        {
            get { return BackingStore.Get<string>("preferredSingleSignOnMode"); }
            set { BackingStore.Set("preferredSingleSignOnMode", value); }
        }

        public ServicePrincipal() : base()
        {
            OdataType = "#microsoft.graph.servicePrincipal";
        }

        public static new ServicePrincipal CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new ServicePrincipal();
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            // The library class maps many more keys than this table does, such as
            // servicePrincipalNames. Parsing sets no typed property for any key that has no entry
            // here.
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "appDisplayName", n => { AppDisplayName = n.GetStringValue(); } },
                { "appId", n => { AppId = n.GetStringValue(); } },
                { "preferredSingleSignOnMode", n => { PreferredSingleSignOnMode = n.GetStringValue(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteStringValue("appDisplayName", AppDisplayName);
            writer.WriteStringValue("appId", AppId);
            writer.WriteStringValue("preferredSingleSignOnMode", PreferredSingleSignOnMode);
        }
    }
}
