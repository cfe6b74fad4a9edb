// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.passwordProfile; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class PasswordProfile : IAdditionalDataHolder, IBackedModel, IParsable
    {
        public IBackingStore BackingStore { get; private set; }

        public IDictionary<string, object> AdditionalData
        {
            get { return BackingStore.Get<IDictionary<string, object>>("AdditionalData"); }
            set { BackingStore.Set("AdditionalData", value); }
        }

        public string OdataType
        {
            get { return BackingStore.Get<string>("@odata.type"); }
            set { BackingStore.Set("@odata.type", value); }
        }

        public bool? ForceChangePasswordNextSignIn
        {
            get { return BackingStore.Get<bool?>("forceChangePasswordNextSignIn"); }
            set { BackingStore.Set("forceChangePasswordNextSignIn", value); }
        }

        public string Password
        {
            get { return BackingStore.Get<string>("password"); }
            set { BackingStore.Set("password", value); }
        }

        public PasswordProfile()
        {
            BackingStore = BackingStoreFactorySingleton.Instance.CreateBackingStore();
            AdditionalData = new Dictionary<string, object>();
            OdataType = "#microsoft.graph.passwordProfile";
        }

        public static PasswordProfile CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new PasswordProfile();
        }

        public virtual IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            // Unlike the library class, this table has no forceChangePasswordNextSignInWithMfa
            // entry. Kiota's JSON parse node therefore puts that key into AdditionalData instead
            // of a typed property, and Serialize writes it back out from there through
            // WriteAdditionalData.
            return new Dictionary<string, Action<IParseNode>>
            {
                { "@odata.type", n => { OdataType = n.GetStringValue(); } },
                { "forceChangePasswordNextSignIn", n => { ForceChangePasswordNextSignIn = n.GetBoolValue(); } },
                { "password", n => { Password = n.GetStringValue(); } },
            };
        }

        public virtual void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            writer.WriteStringValue("@odata.type", OdataType);
            writer.WriteBoolValue("forceChangePasswordNextSignIn", ForceChangePasswordNextSignIn);
            writer.WriteStringValue("password", Password);
            writer.WriteAdditionalData(AdditionalData);
        }
    }
}
